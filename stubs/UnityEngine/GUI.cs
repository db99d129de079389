// Stand-in for UnityEngine.GUI: immediate-mode drawing does nothing (OnGUI is never called).
namespace UnityEngine;

public static class GUI
{
    public static void Label(Rect position, string text, GUIStyle style) { }
}
