using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Makes the menu focus on certain UI elements when you use the
/// keyboard/mouse. Does NOT cause me to press Button.onClick
/// </summary>
public class FocusOnObject : MonoBehaviour {

    /// <summary>
    /// Clearing the selection first makes the EventSystem send a fresh select, even when the same
    /// object is chosen again.
    /// </summary>
    public void Focus(GameObject selected)
    {
        EventSystem.current.SetSelectedGameObject(null);
        EventSystem.current.SetSelectedGameObject(selected);
    }

    public void FocusIgnoringPlatform(GameObject selected)
    {
        EventSystem.current.SetSelectedGameObject(null);
        EventSystem.current.SetSelectedGameObject(selected);
    }

    public void ClearFocus()
    {
        EventManager.TriggerEventNoArgs("clear focused");
    }

	/// <summary>
	/// This should be used to forget the focused UI element incase an element
	/// gets deleted or otherwise invalidated (especially before a smooth submenu transition).
	/// </summary>
	public void ClearCurrentlySelected()
	{
		// Calling SetSelectedGameObject while a selection change is under way would be refused by
		// the EventSystem, so the call is skipped.
		if (!EventSystem.current.alreadySelecting)
		{
			EventSystem.current.SetSelectedGameObject(null);
		}
	}

    public void PopFocus()
    {
        EventManager.TriggerEventNoArgs("pop last focused");
    }
}
