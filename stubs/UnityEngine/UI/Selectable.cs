// Stand-in for UnityEngine.UI.Selectable: the base of the UI controls that can be selected and made non-interactable.
using UnityEngine.EventSystems;

namespace UnityEngine.UI;

public class Selectable : UIBehaviour, IMoveHandler
{
    bool m_Interactable = true;

    public bool interactable { get => m_Interactable; set => m_Interactable = value; }

    /// False when the control or a CanvasGroup above it is not interactable.
    public virtual bool IsInteractable() {
        if (!m_Interactable) return false;
        for (Transform t = transform; t != null; t = t.parent) {
            CanvasGroup group = t.GetComponent<CanvasGroup>();
            if (group != null && group.enabled && !group.interactable) return false;
        }
        return true;
    }

    public virtual void Select() {
        if (EventSystem.current == null || EventSystem.current.alreadySelecting) return;
        EventSystem.current.SetSelectedGameObject(gameObject);
    }

    // There is no navigation between controls here.
    public virtual void OnMove(AxisEventData eventData) { }
}
