using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System.Collections;
using Rewired;

/// <summary>
/// This is meant to allow me to use the keyboard keys to
/// navigate the UI, e.g. one of the world map navigation buttons.
/// Is also used to open and close the mini-log.
/// Implementation involves Rewired and the "RewiredConsts.Action" stuff.
/// </summary>
public class KeyButton : MonoBehaviour
{
    public UnityEvent onKey;

    [ActionIdProperty(typeof(RewiredConsts.Action))]
    public int action;

    /// <summary>
    //// Whether to skip the button press initiation and make "on key" 
    //// instantly invoke the button's "onClick" method.
    //// </summary>
    public bool instaResponse;
    /// <summary>
    //// Ignore action context from the input ruler, e.g. "Log"
    //// </summary>
    public bool ignoreInputRuler;

    private Button button;
    private Player player;

    void Start()
    {
        button = GetComponent<Button>();
        player = ReInput.players.GetPlayer(0);
    }

    void Update()
    {
        // Action 10 also fires a key bound to action 2. The ruler is then asked about action 2,
        // not about 10.
        if (player.GetButtonDown(action) || action == RewiredConsts.Action.UISubmit && player.GetButtonDown(RewiredConsts.Action.Use))
        {
            if (!ignoreInputRuler && InputRuler.instance != null)
            {
                if (!InputRuler.instance.IsActionAllowed(action))
                {
                    return;
                }
            }

            if (button != null)
            {
                /***NOTE:
                 * instaResponse excists to allow the game to switch out of the log mini-game in the same frame
                 * as opposed to the next frame, where timing becomes an issue in how the log is navigated and 
                 * inputs are registered.
                **/
                if (instaResponse)
                {
                    button.onClick.Invoke();
                }
                else
                {
                    // Sends a fake pointer enter and down now, and the up, submit and exit at ends
                    // of frames, so the button shows pressed before it acts.
                    PointerEventData pointer = new PointerEventData(EventSystem.current);
                    //***NOTE - the pointer enter causes me to be unable to sid-scroll using the keyboard if the log button has previously been interacted with
                    ExecuteEvents.Execute(button.gameObject, pointer, ExecuteEvents.pointerEnterHandler);
                    ExecuteEvents.Execute(button.gameObject, pointer, ExecuteEvents.pointerDownHandler);
                    StartCoroutine(PointerUpCoroutine(pointer));
                }
            }
            else // button == null
            {
                onKey.Invoke();
            }
        }
    }

    IEnumerator PointerUpCoroutine(PointerEventData pointer)
    {
        yield return new WaitForEndOfFrame();
        ExecuteEvents.Execute(button.gameObject, pointer, ExecuteEvents.pointerUpHandler);
        yield return new WaitForEndOfFrame();
        // Focus is cleared just before submit runs.
        EventManager.TriggerEventNoArgs("clear focused");
        ExecuteEvents.Execute(button.gameObject, pointer, ExecuteEvents.submitHandler);
        ExecuteEvents.Execute(button.gameObject, pointer, ExecuteEvents.pointerExitHandler);
    }
}
