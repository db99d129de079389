/*
 * Routes the Exit action to whichever BackKey holds focus. Static counters hand out ids, and a
 * static stack records the order in which instances gained focus. idInFocus names the stack top,
 * or -1 when nothing is focused. Only the focused instance reacts in Update: it presses its Button
 * through simulated pointer events, or invokes onBackKey when there is no Button.
 */
using UnityEngine;
using Rewired;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;

public class BackKey : MonoBehaviour {

  public UnityEngine.Events.UnityEvent onBackKey;
  public bool inFocus;
  public int id;

  protected Button button;
  protected Player player;
  protected static int idInFocus;
  static int incrementedId;
  static List<int> idStack;

  static BackKey() {
    idStack = new List<int>();
  }

  void Start() {
    button = GetComponent<Button>();
    // Only ids left at zero are assigned here, and only then is an inspector-set inFocus pushed.
    // The flag is cleared first because SetInFocus ignores calls that match the current value.
    if(id == 0) {
      id = ++incrementedId;
      if(inFocus) {
        inFocus = false;
        SetInFocus(true);
      }
    }
    player = ReInput.players.GetPlayer(0);
  }

  public virtual void Update() {
    if(idInFocus != id) {
      return;
    }
    if(player.GetButtonDown(RewiredConsts.Action.Exit)) {
      if(button != null) {
        PointerEventData pointer = new PointerEventData(EventSystem.current);
        ExecuteEvents.Execute(button.gameObject, pointer, ExecuteEvents.pointerEnterHandler);
        ExecuteEvents.Execute(button.gameObject, pointer, ExecuteEvents.pointerDownHandler);
        StartCoroutine(PointerUpCoroutine(pointer));
      } else {
        onBackKey.Invoke();
      }
    }
  }

  public void SetInFocus(bool inFocus) {
    if(this.inFocus == inFocus) {
      return;
    }
    this.inFocus = inFocus;
    if(inFocus) {
      if(id == 0) {
        id = ++incrementedId;
      }
      idInFocus = id;
      idStack.Add(id);
    } else if(idStack.Count > 0) {
      int idIndex = idStack.Count - 1;
      if(idStack[idIndex] == id) {
        idStack.RemoveAt(idIndex);
      } else {
        idStack.Remove(id);
      }
      if(idStack.Count > 0) {
        idInFocus = idStack[idStack.Count - 1];
      } else {
        idInFocus = -1;
      }
    } else {
      idInFocus = -1;
    }
  }

  protected IEnumerator PointerUpCoroutine(PointerEventData pointer) {
    yield return new WaitForEndOfFrame();
    ExecuteEvents.Execute(button.gameObject, pointer, ExecuteEvents.pointerUpHandler);
    yield return new WaitForEndOfFrame();
    ExecuteEvents.Execute(button.gameObject, pointer, ExecuteEvents.submitHandler);
    ExecuteEvents.Execute(button.gameObject, pointer, ExecuteEvents.pointerExitHandler);
  }

}
