/*
 * Times a press like LongPress but only records it in calledLongPress. It broadcasts "hide info"
 * with true on every pointer down.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SlimLongPress : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler, IDragHandler
{
	[Tooltip("How long must pointer be down on this object to trigger a long press")]
	public float durationThreshold = 0.5f;

	private bool calledLongPress;

	public void OnPointerDown(PointerEventData eventData)
	{
		calledLongPress = false;
		Invoke("OnLongPress", durationThreshold);

		EventManager.TriggerEventOneArg("hide info", true);
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		CancelInvoke("OnLongPress");
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		CancelInvoke("OnLongPress");
	}

	void OnLongPress()
	{
		calledLongPress = true;
	}

	/// <summary>
	/// Even though it is empty, implementing IDragHandler makes this object take drag events
	/// instead of a parent handler.
	/// </summary>
	public void OnDrag(PointerEventData eventData)
	{
	}
}
