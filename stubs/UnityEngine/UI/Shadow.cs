// Stand-in for UnityEngine.UI.Shadow: a shadow effect's colour and offset (nothing is drawn).
namespace UnityEngine.UI;

public class Shadow : BaseMeshEffect
{
    public Color effectColor { get; set; } = new Color(0f, 0f, 0f, 0.5f);
    public Vector2 effectDistance { get; set; } = new Vector2(1f, -1f);

    public override void ModifyMesh(VertexHelper vh) { }
}
