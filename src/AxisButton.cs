/*
 * Turns a Rewired axis into a button press that fires on release. Each frame Update compares
 * player 0's current and previous axis value. When the axis has just returned to zero from the
 * configured side, it clicks the Button at once, replays a pointer enter/down/up/submit/exit
 * sequence through a coroutine, or raises onKey when there is no Button. The stored coroutine acts
 * as a guard that blocks new presses until the sequence and a 0.1 second pause finish.
 */
using UnityEngine;
using Rewired;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class AxisButton : MonoBehaviour {

  public UnityEvent onKey;
  [ActionIdProperty(typeof(RewiredConsts.Action))]
  public int action;
  public bool positive;
  public bool instaResponse;

  private Button button;
  private Player player;
  private System.Collections.IEnumerator pointerUpCoroutine;
  private float axis;
  private float prevAxis;

  void Start() {
    button = GetComponent<Button>();
    player = ReInput.players.GetPlayer(0);
  }

  void OnDisable() {
    pointerUpCoroutine = null;
  }

  void Update() {
    axis = player.GetAxis(action);
    prevAxis = player.GetAxisPrev(action);
    // Example: with positive set, prevAxis 0.8 and axis 0 fire once, while an axis held at 0.8
    // never fires because axis is not zero.
    if(pointerUpCoroutine == null && axis == 0.0f) {
      if((positive && prevAxis > 0.0f) || (!positive && prevAxis < 0.0f)) {
        if(button != null) {
          if(instaResponse) {
            button.onClick.Invoke();
          } else {
            PointerEventData pointer = new PointerEventData(EventSystem.current);
            ExecuteEvents.Execute(button.gameObject, pointer, ExecuteEvents.pointerEnterHandler);
            ExecuteEvents.Execute(button.gameObject, pointer, ExecuteEvents.pointerDownHandler);
            pointerUpCoroutine = PointerUpCoroutine(pointer);
            StartCoroutine(pointerUpCoroutine);
          }
        } else {
          onKey.Invoke();
        }
      }
    }
  }

  System.Collections.IEnumerator PointerUpCoroutine(PointerEventData pointer) {
    yield return new WaitForEndOfFrame();
    ExecuteEvents.Execute(button.gameObject, pointer, ExecuteEvents.pointerUpHandler);
    yield return new WaitForEndOfFrame();
    ExecuteEvents.Execute(button.gameObject, pointer, ExecuteEvents.submitHandler);
    yield return new WaitForEndOfFrame();
    ExecuteEvents.Execute(button.gameObject, pointer, ExecuteEvents.pointerExitHandler);
    yield return new WaitForSeconds(0.1f);
    pointerUpCoroutine = null;
  }

}
