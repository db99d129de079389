// Stand-in for UnityEngine.Cursor: remembers what the game sets.
namespace UnityEngine;

public static class Cursor
{
    public static bool visible { get; set; } = true;
    public static CursorLockMode lockState { get; set; }
}
