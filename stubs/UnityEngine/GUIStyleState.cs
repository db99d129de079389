// Stand-in for UnityEngine.GUIStyleState.
namespace UnityEngine;

public sealed class GUIStyleState
{
    public Color textColor { get; set; }
}
