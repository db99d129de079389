// Stand-in for UnityEngine.UI.Graphic: the base of the drawn UI elements (colour and material holders, no drawing).
using UnityEngine.EventSystems;

namespace UnityEngine.UI;

public abstract class Graphic : UIBehaviour
{
    public virtual Color color { get; set; } = Color.white;
    public virtual Material material { get; set; }
    public bool raycastTarget { get; set; } = true;
    public RectTransform rectTransform => GetComponent<RectTransform>();

    // Nothing is drawn, so there is no mesh to rebuild.
    public virtual void SetVerticesDirty() { }
}
