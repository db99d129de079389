// Stand-in for UnityEngine.Renderer: draws nothing, keeps its flags.
namespace UnityEngine;

public class Renderer : Component
{
    public bool enabled { get; set; } = true;
    public int sortingOrder { get; set; }
}
