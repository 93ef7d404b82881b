// Stand-in for TextMesh Pro's text components (TMPro): keep the text, colour and sizes the game sets, and fill
// textInfo (character count, links) from the text's rich-text tags; no font, no layout, no mesh.
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

namespace TMPro
{
    public abstract class TMP_Text : UnityEngine.UI.Graphic
    {
        [SerializeField] string m_text = "";
        [SerializeField] float m_fontSize = 36f;
        [SerializeField] float m_fontSizeMax = 72f;
        [SerializeField] int m_maxVisibleCharacters = 99999;

        readonly TMP_TextInfo m_textInfo = new TMP_TextInfo();
        string m_parsedText;

        public virtual string text
        {
            get => m_text;
            // The setter parses the text and raises TEXT_CHANGED_EVENT at once, while TextMesh Pro
            // only marks the text dirty and does both when it next regenerates the mesh.
            set
            {
                value = value ?? "";
                if (m_text == value) return;
                m_text = value;
                GenerateText();
            }
        }

        public void SetText(string sourceText) => text = sourceText;

        public float alpha
        {
            get => color.a;
            set { Color c = color; c.a = value; color = c; }
        }

        public float fontSize { get => m_fontSize; set => m_fontSize = value; }
        public float fontSizeMax { get => m_fontSizeMax; set => m_fontSizeMax = value; }
        public int maxVisibleCharacters { get => m_maxVisibleCharacters; set => m_maxVisibleCharacters = value; }

        public TMP_TextInfo textInfo
        {
            get
            {
                if (m_parsedText != m_text) m_textInfo.Parse(m_parsedText = m_text);
                return m_textInfo;
            }
        }

        public void ForceMeshUpdate() => GenerateText();

        void GenerateText()
        {
            m_textInfo.Parse(m_parsedText = m_text);
            TMPro_EventManager.TEXT_CHANGED_EVENT.Call(this);
        }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_TextInfo
    {
        static readonly Regex Tag = new Regex("<(/?)([A-Za-z#][^<>]*)>");
        static readonly Regex LinkOpen = new Regex("^link\\s*=\\s*[\"']?([^\"'>]*)[\"']?$", RegexOptions.IgnoreCase);

        public int characterCount;
        public TMP_LinkInfo[] linkInfo = new TMP_LinkInfo[0];

        internal void Parse(string text)
        {
            var visible = new StringBuilder();
            var links = new List<TMP_LinkInfo>();
            int last = 0;
            foreach (Match m in Tag.Matches(text))
            {
                visible.Append(text, last, m.Index - last);
                last = m.Index + m.Length;
                string body = m.Groups[2].Value.Trim();
                if (m.Groups[1].Value.Length == 0 && body.Equals("br", StringComparison.OrdinalIgnoreCase)) visible.Append('\n');
                Match link = m.Groups[1].Value.Length == 0 ? LinkOpen.Match(body) : Match.Empty;
                if (link.Success) links.Add(new TMP_LinkInfo(link.Groups[1].Value));
            }
            visible.Append(text, last, text.Length - last);
            characterCount = visible.Length;
            linkInfo = links.ToArray();
        }
    }

    public struct TMP_LinkInfo
    {
        readonly string m_linkID;
        internal TMP_LinkInfo(string id) { m_linkID = id; }
        public string GetLinkID() => m_linkID ?? "";
    }

    public static class TMP_TextUtilities
    {
        // The stand-in has no layout, so a link is found only when the text holds exactly one.
        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera)
            => text.textInfo.linkInfo.Length == 1 ? 0 : -1;
    }

    public class FastAction<A>
    {
        readonly List<Action<A>> m_delegates = new List<Action<A>>();
        public void Add(Action<A> rhs) { if (!m_delegates.Contains(rhs)) m_delegates.Add(rhs); }
        public void Remove(Action<A> rhs) => m_delegates.Remove(rhs);
        internal void Call(A a) { foreach (var d in m_delegates.ToArray()) d(a); }
    }

    public static class TMPro_EventManager
    {
        public static readonly FastAction<UnityEngine.Object> TEXT_CHANGED_EVENT = new FastAction<UnityEngine.Object>();
    }
}
