/*
 * Implements the focus switch of ButtonInterface by storing its inverse, so a new instance counts
 * as in focus.
 */
using UnityEngine;
using Rewired;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ButtonScroll : MonoBehaviour, ButtonInterface {

  [ActionIdProperty(typeof(RewiredConsts.Action))]
  public int inputAction;

  bool notInFocus;
  Scrollbar scrollbar;
  Player player;
  float axisValue;

  void Awake() {
  }

  public void SetInFocus(bool inFocus) {
    notInFocus = !inFocus;
  }

}
