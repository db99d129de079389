/*
 * Splits a pointer press into press, click, long press, release and exit events, and honours a
 * Button's interactable state if one is present. A timer started on pointer down fires onLongPress
 * after durationThreshold unless a release or exit cancels it. Drags before that broadcast "drag"
 * and suppress the click.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class LongPress : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler, IPointerEnterHandler, IDragHandler
{
	[Tooltip("How long must pointer be down on this object to trigger a long press")]
	public float durationThreshold = 0.5f;
	public UnityEvent onPress = new UnityEvent();
	public UnityEvent onClick = new UnityEvent();
	public UnityEvent onLongPress = new UnityEvent();
	public UnityEvent onRelease = new UnityEvent();
	public UnityEvent onExit = new UnityEvent();

	/// <summary>
	/// This is static, so it is shared by every LongPress: after a long press on one, dragging onto
	/// another raises that one's onLongPress too.
	/// </summary>
	static bool calledLongPress;
	bool isFlicking;
	Button button;

	protected override void Awake()
	{
		button = GetComponent<Button>();
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		if (button != null && !button.IsInteractable())
			return;

		onPress.Invoke();
		calledLongPress = false;
		Invoke("OnLongPress", durationThreshold);
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		CancelInvoke("OnLongPress");

		onRelease.Invoke();

		if (!calledLongPress && !isFlicking)
		{
			if (button == null || button.IsInteractable())
				onClick.Invoke();
		}

		isFlicking = false;

		if (transform.parent != null)
		{
			// Passes the release to the parent, whose OnPointerUp otherwise wouldn't run because
			// this object handles the event.
			transform.parent.SendMessage("OnPointerUp", eventData, SendMessageOptions.DontRequireReceiver);
		}
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		CancelInvoke("OnLongPress");

		isFlicking = false;

		onExit.Invoke();
	}

	void OnLongPress()
	{
		calledLongPress = true;

		isFlicking = false;

		onLongPress.Invoke();
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		if (calledLongPress && eventData.dragging)
		{
			onLongPress.Invoke();
		}
	}

	public void OnDrag(PointerEventData eventData)
	{
		if (!calledLongPress)
		{
			isFlicking = true;
			EventManager.TriggerEventOneArg("drag", eventData);
		}
	}
}
