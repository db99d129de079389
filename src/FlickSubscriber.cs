/*
 * Passes flick requests on to its own events only while the pointer is over this object, and at
 * most once per entry. legit is set on enter and cleared on exit, on release, or after any flick
 * fires. The public InvokeFlick methods are called from outside, and each is also gated by
 * interactable and by its direction's disabled flag.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class FlickSubscriber : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerUpHandler
{
	public bool interactable;
	public bool legit;
	public UnityEvent flickUp;
	public UnityEvent flickDown;
	public UnityEvent flickLeft;
	public UnityEvent flickRight;

	bool disabledLeft;
	bool disabledDown;
	bool disabledRight;
	bool disabledUp;

	public void OnPointerEnter(PointerEventData eventData)
	{
		legit = true;
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		legit = false;
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		legit = false;
	}

	public void InvokeFlickUp()
	{
		if (disabledUp || !interactable || !legit)
			return;

		flickUp.Invoke();
		legit = false;
	}

	public void InvokeFlickDown()
	{
		if (disabledDown || !interactable || !legit)
			return;

		flickDown.Invoke();
		legit = false;
	}

	public void InvokeFlickLeft()
	{
		if (disabledLeft || !interactable || !legit)
			return;

		flickLeft.Invoke();
		legit = false;
	}

	public void InvokeFlickRight()
	{
		if (disabledRight || !interactable || !legit)
			return;

		flickRight.Invoke();
		legit = false;
	}

	/// <summary>
	/// A true argument blocks that direction; the flags persist until the next call.
	/// </summary>
	public void RestrictFlicks(bool left, bool down, bool right, bool up)
	{
		disabledLeft = left;
		disabledDown = down;
		disabledRight = right;
		disabledUp = up;
	}
}
