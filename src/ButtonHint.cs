/*
 * Lets a gamepad action press a UI Button and shows the matching controller glyph. While the hint
 * is in focus and interactable, Update starts a simulated pointer press when inputAction fires,
 * with MenuSubmit also counting for Use1. A coroutine then finishes the press with up, submit and
 * exit events. ShowGlyph picks a controller, finds the element bound to glyphActionId, and fills
 * three images from the glyph table, hiding them when nothing matches.
 */
using UnityEngine;
using Rewired;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;

public class ButtonHint : MonoBehaviour, ButtonInterface {

  [ActionIdProperty(typeof(RewiredConsts.Action))]
  public int inputAction;
  public RuntimeAnimatorController animator;

  [ActionIdProperty(typeof(RewiredConsts.Action))]
  public int glyphActionId;

  public Pole axisContribution;

  Image background;
  Image frame;
  Image icon;

  bool notInFocus;
  Button button;
  Player player;
  Controller activeController;
  ActionElementMap aem;
  ControllerGlyphs.GlyphEntry glyphEntry;

  void Awake() {
  }

  void Update() {
    if(!notInFocus && button != null && button.interactable) {
      if(player.GetButtonDown(inputAction) || (inputAction == RewiredConsts.Action.Use1 && player.GetButtonDown(RewiredConsts.Action.MenuSubmit))) {
        PointerEventData pointer = new PointerEventData(EventSystem.current);
        ExecuteEvents.Execute(button.gameObject, pointer, ExecuteEvents.pointerEnterHandler);
        ExecuteEvents.Execute(button.gameObject, pointer, ExecuteEvents.pointerDownHandler);
        StartCoroutine(PointerUpCoroutine(pointer));
      }
    }
  }

  void ShowGlyph() {
    // With no last active controller, the first joystick is used, or else the keyboard; glyphs are
    // shown only for joysticks.
    activeController = ReInput.controllers.GetLastActiveController();
    if(activeController == null) {
      if(player.controllers.joystickCount > 0) {
        activeController = player.controllers.Joysticks[0];
      } else {
        activeController = player.controllers.Keyboard;
      }
    }
    if(activeController.type == ControllerType.Joystick && glyphActionId != -1) {
      aem = null;
      foreach(ActionElementMap m in player.controllers.maps.ElementMapsWithAction(activeController, glyphActionId, false)) {
        // Only a binding in an enabled map with the configured pole qualifies, and the first such
        // binding wins.
        if(m.controllerMap.enabled && m.axisContribution == axisContribution) {
          aem = m;
          break;
        }
      }
      if(aem != null) {
        glyphEntry = ControllerGlyphs.GetGlyphEntry(((Joystick)activeController).hardwareTypeGuid, aem.elementIdentifierId);
        if(glyphEntry != null && glyphEntry.glyph != null) {
          background.sprite = glyphEntry.background;
          frame.sprite = glyphEntry.frame;
          icon.sprite = glyphEntry.GetGlyph(aem.axisRange);
          Toggle(true);
          return;
        }
      }
    }
    Toggle(false);
  }

  void Toggle(bool on) {
    background.enabled = on;
    frame.enabled = on;
    icon.enabled = on;
  }

  IEnumerator PointerUpCoroutine(PointerEventData pointer) {
    yield return new WaitForEndOfFrame();
    ExecuteEvents.Execute(button.gameObject, pointer, ExecuteEvents.pointerUpHandler);
    yield return new WaitForEndOfFrame();
    // Clear focused is raised before submit, so its listeners run before the button's click.
    EventManager.TriggerEventNoArgs("clear focused");
    ExecuteEvents.Execute(button.gameObject, pointer, ExecuteEvents.submitHandler);
    ExecuteEvents.Execute(button.gameObject, pointer, ExecuteEvents.pointerExitHandler);
  }

  public void SetInFocus(bool inFocus) {
    // Stored inverted, so the default false keeps the hint responsive until focus is taken away.
    notInFocus = !inFocus;
  }

}
