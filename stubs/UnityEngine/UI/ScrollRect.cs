// Stand-in for UnityEngine.UI.ScrollRect: a scroll view (only enabled and disabled here).
using UnityEngine.EventSystems;

namespace UnityEngine.UI;

public class ScrollRect : UIBehaviour
{
}
