/*
 * Fires onDoubleClick when two pointer releases on this object fall within clickInterval seconds,
 * unless blocked is set.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class DoubleClick : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	public UnityEvent onDoubleClick;
	public float clickInterval;
	public bool blocked;

	/// <summary>
	/// Starts far in the past so that, for intervals up to 100 seconds, the first release doesn't
	/// count as a second click.
	/// </summary>
	private float lastClickTime = -100.0f;

	public void OnPointerDown(PointerEventData eventData)
	{
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		if (blocked)
			return;

		float time = eventData.clickTime;
		if (time - lastClickTime < clickInterval)
		{
			onDoubleClick.Invoke();
		}
		lastClickTime = time;
	}
}
