// Stand-in for UnityEngine.EventSystems.EventSystem: the current UI selection (keyboard/pad focus).
namespace UnityEngine.EventSystems;

/// <summary>
/// Unlike Unity's, this has no Update or input module, so it raises no pointer or navigation events
/// itself.
/// </summary>
public class EventSystem : UIBehaviour
{
    public static EventSystem current { get; set; }

    GameObject selected;

    public GameObject currentSelectedGameObject => selected;
    public bool alreadySelecting { get; private set; }

    /// Deselects the old selection and selects the new one, sending OnDeselect / OnSelect.
    public void SetSelectedGameObject(GameObject selected) {
        if (alreadySelecting) {
            Debug.LogError("Attempting to select " + selected + " while already selecting an object.");
            return;
        }
        alreadySelecting = true;
        if (selected != this.selected) {
            var data = new BaseEventData(this);
            ExecuteEvents.Execute(this.selected, data, ExecuteEvents.deselectHandler);
            this.selected = selected;
            ExecuteEvents.Execute(selected, data, ExecuteEvents.selectHandler);
        }
        alreadySelecting = false;
    }

    protected override void OnEnable() {
        current = this;
    }

    protected override void OnDisable() {
        if (current == this) current = null;
    }
}
