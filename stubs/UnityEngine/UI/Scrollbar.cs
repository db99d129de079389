// Stand-in for UnityEngine.UI.Scrollbar: a value from 0 to 1 along a direction.
namespace UnityEngine.UI;

public class Scrollbar : Selectable
{
    public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }

    float m_Value;

    public Direction direction { get; set; }
    public float value { get => m_Value; set => m_Value = Mathf.Clamp01(value); }
}
