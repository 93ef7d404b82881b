// Stand-in for TMPro.TMP_InputField and TMP_Dropdown (TextMesh Pro): the text and focus of an input field, the
// option list and chosen index of a dropdown with its change event; no caret, no pop-up list.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable
    {
        [SerializeField] string m_Text = "";
        bool m_HasFocus;

        /// <summary>
        /// Setting text fires no change event here, unlike TextMesh Pro, which invokes
        /// onValueChanged.
        /// </summary>
        public string text { get => m_Text; set => m_Text = value ?? ""; }
        public bool isFocused => m_HasFocus;

        public void ActivateInputField()
        {
            // Focus is given at once here, while TextMesh Pro grants it on the field's next
            // update.
            if (IsActive() && IsInteractable()) m_HasFocus = true;
        }

        protected virtual void OnDisable() => m_HasFocus = false;
    }

    public class TMP_Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] string m_Text;
            public OptionData() { }
            public OptionData(string text) { m_Text = text; }
            public string text { get => m_Text; set => m_Text = value; }
        }

        public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] int m_Value;
        [NonSerialized] DropdownEvent m_OnValueChanged = new DropdownEvent();

        public DropdownEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public List<OptionData> options { get => m_Options; set => m_Options = value; }
        public int value
        {
            get => m_Value;
            set
            {
                if (value == m_Value || m_Options.Count == 0) return;
                m_Value = Mathf.Clamp(value, 0, m_Options.Count - 1);
                m_OnValueChanged.Invoke(m_Value);
            }
        }

        public void ClearOptions()
        {
            m_Options.Clear();
            m_Value = 0;
        }

        public void AddOptions(List<string> options)
        {
            foreach (var s in options) m_Options.Add(new OptionData(s));
        }
    }
}
