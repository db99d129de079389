// Stand-in for UnityEngine.UI.RawImage: a UI element showing a texture.
namespace UnityEngine.UI;

public class RawImage : Graphic
{
    public Texture texture { get; set; }
    public Rect uvRect { get; set; } = new Rect(0f, 0f, 1f, 1f);
}
