// Stand-in for UnityEngine.UI.Toggle: an on/off control, optionally one of a ToggleGroup.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI;

public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
{
    [Serializable]
    public class ToggleEvent : UnityEvent<bool> { }

    public ToggleEvent onValueChanged = new ToggleEvent();

    bool m_IsOn;
    ToggleGroup m_Group;

    public ToggleGroup group { get => m_Group; set => SetToggleGroup(value, true); }

    /// A change fires onValueChanged. In an active group, turning one on turns the others off, and
    /// the last one on stays on (as a group that does not allow switching off).
    public bool isOn {
        get => m_IsOn;
        set {
            if (m_IsOn == value) return;
            m_IsOn = value;
            if (m_Group != null && IsActive() && (m_IsOn || !m_Group.AnyTogglesOn())) {
                m_IsOn = true;
                m_Group.NotifyToggleOn(this);
            }
            onValueChanged.Invoke(m_IsOn);
        }
    }

    void SetToggleGroup(ToggleGroup newGroup, bool setMemberValue) {
        if (m_Group != null) m_Group.UnregisterToggle(this);
        if (setMemberValue) m_Group = newGroup;
        if (newGroup != null && IsActive()) {
            newGroup.RegisterToggle(this);
            if (m_IsOn) newGroup.NotifyToggleOn(this);
        }
    }

    protected override void OnEnable() => SetToggleGroup(m_Group, false);
    protected override void OnDisable() => SetToggleGroup(null, false);

    void InternalToggle() {
        if (!IsActive() || !IsInteractable()) return;
        isOn = !isOn;
    }

    public virtual void OnPointerClick(PointerEventData eventData) {
        if (eventData.button != PointerEventData.InputButton.Left) return;
        InternalToggle();
    }

    public virtual void OnSubmit(BaseEventData eventData) => InternalToggle();
}
