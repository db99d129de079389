// Stand-in for UnityEngine.UI.LayoutUtility: preferred sizes, estimated from the texts.
namespace UnityEngine.UI;

public static class LayoutUtility
{
    /// The lines of the Text on the rect times its line height. A line wraps when its characters,
    /// each taken as half the font size wide, pass the rect's width.
    public static float GetPreferredHeight(RectTransform rect) {
        Text text = rect.GetComponent<Text>();
        if (text == null) return 0f;
        float width = rect.rect.width;
        float charWidth = text.fontSize * 0.5f;
        int lines = 0;
        foreach (string line in text.text.Split('\n'))
            lines += width > 0f && charWidth > 0f ? Mathf.Max(1, Mathf.CeilToInt(line.Length * charWidth / width)) : 1;
        return lines * text.fontSize * text.lineSpacing;
    }
}
