/*
 * Keeps a static stack of enabled panels so that only the newest keeps its ButtonInterface
 * children in focus. Enabling a panel focuses its buttons, unfocuses the previous top and pushes
 * itself; disabling pops the top and refocuses the one below. Panels therefore have to be disabled
 * in the reverse order they were enabled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BunchOfButtons : MonoBehaviour {

  static List<BunchOfButtons> stack;
  ButtonInterface[] buttons;

  static BunchOfButtons() {
    stack = new List<BunchOfButtons>();
  }

  public static void ResetStack() {
    stack.Clear();
  }

  public void SetButtonsInFocus(bool inFocus) {
    if(buttons == null) {
      // Children are cached on first use, and any that are inactive at that moment are excluded.
      buttons = GetComponentsInChildren<ButtonInterface>(false);
    }
    foreach(ButtonInterface button in buttons) {
      button.SetInFocus(inFocus);
    }
  }

  public void SetButtonsInFocusNextFrame(bool inFocus) {
    StartCoroutine(SetButtonsInFocusAfterFrame(inFocus));
  }

  IEnumerator SetButtonsInFocusAfterFrame(bool inFocus) {
    yield return new WaitForEndOfFrame();
    SetButtonsInFocus(inFocus);
  }

  void OnEnable() {
    SetButtonsInFocus(true);
    if(stack.Count > 0) {
      stack[stack.Count - 1].SetInFocus(false);
    }
    stack.Add(this);
  }

  void OnDisable() {
    stack.RemoveAt(stack.Count - 1);
    if(stack.Count > 0) {
      stack[stack.Count - 1].SetInFocus(true);
    }
  }

  void SetInFocus(bool inFocus) {
    foreach(ButtonInterface button in buttons) {
      button.SetInFocus(inFocus);
    }
  }

}
