// Stand-in for UnityEngine.SpriteRenderer: holds the sprite and its tint.
namespace UnityEngine;

public sealed class SpriteRenderer : Renderer
{
    public Sprite sprite { get; set; }
    public Color color { get; set; } = Color.white;
}
