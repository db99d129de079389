// Stand-in for UnityEngine.UI.Slider: a value that fires onValueChanged when it changes.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI;

public class Slider : Selectable
{
    [Serializable]
    public class SliderEvent : UnityEvent<float> { }

    public SliderEvent onValueChanged = new SliderEvent();

    float m_Value;

    public float value {
        get => m_Value;
        set {
            if (m_Value == value) return;
            m_Value = value;
            onValueChanged.Invoke(value);
        }
    }
}
