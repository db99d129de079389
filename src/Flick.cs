/*
 * Turns a drag on this object into one of four direction events. It forwards a click only when
 * outside code has set buttonClicked and no drag is in progress. The threshold is tested against
 * each drag event's own delta, so a slow drag may never fire while a fast one can fire on several
 * frames.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class Flick : MonoBehaviour, IDragHandler, IEndDragHandler, IPointerClickHandler
{
	public bool interactable;
	public float tresholdInCm;
	public UnityEvent flickUp;
	public UnityEvent flickDown;
	public UnityEvent flickLeft;
	public UnityEvent flickRight;
	public UnityEvent onClick;

	public bool buttonClicked;

	float cpi;
	bool isFlicking;

	void Awake()
	{
		// Pixels per centimetre: 96 dpi gives about 37.8, so a 0.5 cm threshold needs a delta of
		// about 18.9 pixels in a single event.
		cpi = Screen.dpi / 2.54f;
	}

	public void OnDrag(PointerEventData eventData)
	{
		if (!interactable)
			return;

		isFlicking = true;

		float x = Mathf.Abs(eventData.delta.x);
		float y = Mathf.Abs(eventData.delta.y);

		if (y / cpi >= tresholdInCm || x / cpi >= tresholdInCm)
		{
			if (y > x)
			{
				if (eventData.delta.y > 0.0f)
				{
					flickUp.Invoke();
				}
				else
				{
					flickDown.Invoke();
				}
			}
			else
			{
				if (eventData.delta.x > 0.0f)
				{
					flickRight.Invoke();
				}
				else
				{
					flickLeft.Invoke();
				}
			}
		}
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		isFlicking = false;
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		if (buttonClicked && !isFlicking)
		{
			buttonClicked = false;
			onClick.Invoke();
		}
	}
}
