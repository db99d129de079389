// Stand-in for UnityEngine.UI.InputField: an editable text whose onEndEdit fires when an edit ends.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI;

public class InputField : Selectable
{
    [Serializable]
    public class SubmitEvent : UnityEvent<string> { }

    string m_Text = "";

    public string text { get => m_Text; set => m_Text = value ?? ""; }
    public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
}
