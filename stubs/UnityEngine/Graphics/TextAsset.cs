// Stand-in for UnityEngine.TextAsset (Unity engine): a named piece of text, as Addressables hands it over.
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        string _text;

        public TextAsset() : this("") { }
        public TextAsset(string text) { _text = text ?? ""; name = ""; }

        public string text => _text;
        public byte[] bytes => Encoding.UTF8.GetBytes(_text);
        public override string ToString() => _text;

        internal override void CopyState(Object from)
        {
            base.CopyState(from);
            if (from is TextAsset t) _text = t._text;
        }
    }
}
