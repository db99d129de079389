// Stand-in for UnityEngine.UI.Text: a text label and its font settings.
namespace UnityEngine.UI;

public class Text : Graphic
{
    string m_Text = "";

    public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
    public Font font { get; set; }
    public int fontSize { get; set; } = 14;
    public FontStyle fontStyle { get; set; } = FontStyle.Normal;
    public float lineSpacing { get; set; } = 1f;
    public TextAnchor alignment { get; set; } = TextAnchor.UpperLeft;
}
