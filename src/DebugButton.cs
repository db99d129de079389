/*
 * Counts pointer presses and resets the count to zero on reaching touchLimit.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DebugButton : MonoBehaviour, IPointerDownHandler {

	public int touchLimit;
	public int touches;
	public GameObject debugConsole;

	public void OnPointerDown(PointerEventData eventData) {
		touches += 1;
		if(touches >= touchLimit) {
			touches = 0;
		}
	}

}
