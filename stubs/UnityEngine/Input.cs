// Stand-in for UnityEngine.Input: only the mouse position, which the host may set.
namespace UnityEngine;

public static class Input
{
    public static Vector3 mousePosition { get; set; }
}
