/*
 * Converts pointer events on a UI element into named EventManager events: down, up, exit, a long
 * press after half a second of holding, and movement while the pointer is over the element. A
 * pointer down schedules OnLongPress with Invoke, and up or exit cancels it. calledPointerDown
 * ignores a second down until then. Entering starts a coroutine that reports position changes
 * while the cursor is visible; exiting stops it and raises "cursor off".
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;

public class MouseInput : UIBehaviour,
        IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
{
    private static float DURATION_THRESHOLD = .5f;

    bool calledPointerDown = false;
    bool calledLongPress = false;

    PointerEventData currentEventData;


    private void Awake()
    {
        // The component removes itself as soon as it wakes.
        Destroy(this);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (calledPointerDown)
        {
            return;
        }

        calledPointerDown = true;
        calledLongPress = false;

        this.currentEventData = eventData;
        Invoke("OnLongPress", DURATION_THRESHOLD);

        EventManager.TriggerEventOneArg("mouse down", eventData);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        calledPointerDown = false;
        this.CancelInvoke("OnLongPress");

        EventManager.TriggerEventOneArg("mouse up", eventData);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        calledPointerDown = false;
        this.CancelInvoke("OnLongPress");

        EventManager.TriggerEventOneArg("mouse exit", eventData);

        StopCoroutine("TrackPointer");
        EventManager.TriggerEventNoArgs("cursor off");
    }

    private void OnLongPress()
    {
        calledLongPress = true;
        EventManager.TriggerEventOneArg("mouse longpress", currentEventData);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        StartCoroutine("TrackPointer");
    }

    IEnumerator TrackPointer()
    {
        Vector3 mousePos = Vector3.zero;
        while (Application.isPlaying)
        {
            // mousePos starts at zero, so the first visible frame reports, and later frames report
            // only when the position changes.
            if (Input.mousePosition != mousePos && Cursor.visible)
            {
                EventManager.TriggerEventOneArg("mouse move", Input.mousePosition);
                mousePos = Input.mousePosition;
            }
            yield return 0;
        }
    }
}
