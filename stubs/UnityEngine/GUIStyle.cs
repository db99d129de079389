// Stand-in for UnityEngine.GUIStyle: plain values.
namespace UnityEngine;

public sealed class GUIStyle
{
    public TextAnchor alignment { get; set; }
    public int fontSize { get; set; }
    public GUIStyleState normal { get; set; } = new GUIStyleState();
}
