// Stand-in for UnityEngine.UI.Toggle and ToggleGroup (Unity UI): isOn with onValueChanged, a click flips it, and a
// group keeps exactly one member on unless it allows switching off.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] bool m_IsOn;
        [SerializeField] ToggleGroup m_Group;
        [NonSerialized] ToggleEvent m_OnValueChanged = new ToggleEvent();

        public ToggleEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public bool isOn { get => m_IsOn; set => Set(value, true); }
        public ToggleGroup group { get => m_Group; set => SetToggleGroup(value, true); }

        public void SetIsOnWithoutNotify(bool value) => Set(value, false);

        protected virtual void OnEnable() => SetToggleGroup(m_Group, false);
        protected virtual void OnDisable() => SetToggleGroup(null, false);

        void SetToggleGroup(ToggleGroup newGroup, bool setMemberValue)
        {
            if (m_Group != null) m_Group.Unregister(this);
            if (setMemberValue) m_Group = newGroup;
            if (newGroup != null && IsActive())
            {
                newGroup.Register(this);
                if (m_IsOn) newGroup.NotifyToggleOn(this, true);
            }
        }

        void Set(bool value, bool notify)
        {
            if (m_IsOn == value) return;
            m_IsOn = value;
            if (m_Group != null && m_Group.isActiveAndEnabled && IsActive())
            {
                // A group that may not be left empty turns its last member straight back on.
                if (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff))
                {
                    m_IsOn = true;
                    m_Group.NotifyToggleOn(this, notify);
                }
            }
            if (notify) m_OnValueChanged.Invoke(m_IsOn);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            if (!IsActive() || !IsInteractable()) return;
            isOn = !isOn;
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        [SerializeField] bool m_AllowSwitchOff;
        [NonSerialized] readonly List<Toggle> m_Toggles = new List<Toggle>();

        public bool allowSwitchOff { get => m_AllowSwitchOff; set => m_AllowSwitchOff = value; }

        internal void Register(Toggle toggle) { if (!m_Toggles.Contains(toggle)) m_Toggles.Add(toggle); }
        internal void Unregister(Toggle toggle) => m_Toggles.Remove(toggle);

        internal void NotifyToggleOn(Toggle toggle, bool notify)
        {
            // A toggle that is not registered in the group is accepted here, while Unity's
            // ToggleGroup throws an ArgumentException for it.
            foreach (var other in m_Toggles.ToArray())
            {
                if (other == toggle) continue;
                if (notify) other.isOn = false; else other.SetIsOnWithoutNotify(false);
            }
        }

        internal bool AnyTogglesOn() => m_Toggles.Exists(t => t.isOn);

        protected virtual void Start() => EnsureValidState();
        protected virtual void OnEnable() => EnsureValidState();

        void EnsureValidState()
        {
            // Destroyed members are dropped from the list first here, while Unity's ToggleGroup
            // does not prune its list in this method.
            m_Toggles.RemoveAll(t => t == null);
            if (!m_AllowSwitchOff && !AnyTogglesOn() && m_Toggles.Count > 0)
            {
                m_Toggles[0].isOn = true;
                NotifyToggleOn(m_Toggles[0], true);
            }
            Toggle first = m_Toggles.Find(t => t.isOn);
            foreach (var t in m_Toggles.ToArray())
                if (t != first && t.isOn) t.isOn = false;
        }
    }
}
