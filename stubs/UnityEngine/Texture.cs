// Stand-in for UnityEngine.Texture: image settings only, no pixels.
namespace UnityEngine;

public class Texture : Object
{
    public FilterMode filterMode { get; set; }
    public int anisoLevel { get; set; }
}
