// Stand-in for UnityEngine.UI.LayoutElement: per-element layout settings.
using UnityEngine.EventSystems;

namespace UnityEngine.UI;

public class LayoutElement : UIBehaviour
{
    public bool ignoreLayout { get; set; }
}
