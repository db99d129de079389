/*
 * Applies the same per-event flick test as Flick, but to drags broadcast on the "drag" event, such
 * as those LongPress sends. This lets one listener read drags that begin on other objects, and it
 * hears them only while enabled.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class FlickBroadcaster : MonoBehaviour, IDragHandler
{
	public bool interactable;
	public float tresholdInCm;
	public UnityEvent flickUp;
	public UnityEvent flickDown;
	public UnityEvent flickLeft;
	public UnityEvent flickRight;

	float cpi;

	void OnEnable()
	{
		EventManager.StartListeningOneArg("drag", OnDragCaller);
	}

	void OnDisable()
	{
		EventManager.StopListeningOneArg("drag", OnDragCaller);
	}

	void OnDragCaller(object eventDataObject)
	{
		// The broadcast payload is an object; anything other than a PointerEventData makes this
		// cast throw.
		OnDrag((PointerEventData)eventDataObject);
	}

	void Awake()
	{
		cpi = Screen.dpi / 2.54f;
	}

	public void OnDrag(PointerEventData eventData)
	{
		if (!interactable)
			return;

		float x = Mathf.Abs(eventData.delta.x);
		float y = Mathf.Abs(eventData.delta.y);

		if (y / cpi >= tresholdInCm || x / cpi >= tresholdInCm)
		{
			// Vertical wins only when it is strictly larger; a tie is treated as horizontal.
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
}
