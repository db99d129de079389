// Stand-in for UnityEngine.UI.BaseMeshEffect: the base of the effects that change a Graphic's mesh.
using UnityEngine.EventSystems;

namespace UnityEngine.UI;

public abstract class BaseMeshEffect : UIBehaviour
{
    protected Graphic graphic => GetComponent<Graphic>();

    public abstract void ModifyMesh(VertexHelper vh);
}
