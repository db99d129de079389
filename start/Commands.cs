// The start's commands: the stand-in's screen and keyboard (see README).
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Start {
  /// <summary>
  /// Each command line is a verb, a name and an optional value. Run picks the case from the verb,
  /// and a failed lookup is written to output instead of ending the session.
  /// </summary>
  public static class Commands {
    /// Runs one command line; returns false on `quit`.
    public static bool Run(string line, TextWriter output) {
      // Splitting into at most three parts keeps everything after the second word together, so
      // "type nickname Big Oni" hands "Big Oni" to the field whole.
      string[] words = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
      // A blank line does nothing and keeps the session going.
      if (words.Length == 0) return true;
      if (words.Length == 1) words = new[] { words[0], "" }; // a missing name is answered as an unknown one
      switch (words[0]) {
        case "press":
          // The name is matched against the public static fields of RewiredConsts.Action, and
          // GetValue(null) reads that constant's int id.
          FieldInfo action = typeof(RewiredConsts.Action).GetField(words[1]);
          if (action == null) { output.WriteLine("no action " + words[1]); return true; }
          // Without a third word the press has full strength 1. A value such as -0.5 can be given
          // for an axis.
          float value = words.Length > 2 ? float.Parse(words[2], CultureInfo.InvariantCulture) : 1f;
          Rewired.InputDevice.Press((int)action.GetValue(null), value);
          EngineHost.Frame();
          EngineHost.Frame();
          return true;
        case "click":
          // Buttons are searched first and toggles second. The cast to Selectable lets ?? join the
          // two component types.
          Selectable control = (Selectable)Active<Button>(words[1]) ?? Active<Toggle>(words[1]);
          if (control == null) { output.WriteLine("no button " + words[1]); return true; }
          // As a pointer press does, the click selects what it presses; the mouse is the device used last.
          Rewired.InputDevice.Click();
          // Selection is set only on an interactable control, but the click event is still sent to
          // every control, and Unity's Button and Toggle ignore it when not interactable.
          if (control.IsInteractable() && EventSystem.current != null) EventSystem.current.SetSelectedGameObject(control.gameObject);
          ExecuteEvents.Execute(control.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
          EngineHost.Frame();
          return true;
        case "type":
          InputField field = Active<InputField>(words[1]);
          Slider slider = Active<Slider>(words[1]);
          if (field != null) {
            // A missing value empties the field. onEndEdit is invoked by hand because assigning
            // text does not raise it.
            field.text = words.Length > 2 ? words[2] : "";
            field.onEndEdit.Invoke(field.text);
          } else if (slider != null && words.Length > 2) {
            slider.value = float.Parse(words[2], CultureInfo.InvariantCulture);
          } else {
            // Reached when there is no field and either no slider or no value for it.
            output.WriteLine("no input field " + words[1]);
            return true;
          }
          EngineHost.Frame();
          return true;
        case "wait":
          // The value is read as seconds in the invariant culture, e.g. "wait 0.5".
          EngineHost.Wait(float.Parse(words[1], CultureInfo.InvariantCulture));
          return true;
        case "screen":
          Screen(output);
          return true;
        case "sprites":
          // Lists active objects whose name contains the second word. The length check makes a
          // bare "sprites" list nothing, since every name contains the empty string.
          foreach (GameObject go in EngineHost.GameObjects().Where(g => g.activeInHierarchy && words[1].Length > 0 && g.name.Contains(words[1])))
            output.WriteLine(go.name + " " + go.transform.position.x.ToString(CultureInfo.InvariantCulture) + "," + go.transform.position.y.ToString(CultureInfo.InvariantCulture));
          return true;
        case "quit":
          // This is the only case that returns false.
          return false;
        default:
          output.WriteLine("unknown command " + words[0]);
          return true;
      }
    }

    /// <summary>
    /// Returns the first active object with exactly this name that has a T. Same-named objects
    /// without T are skipped, and the result is null when none matches.
    /// </summary>
    static T Active<T>(string name) where T : Component {
      return EngineHost.GameObjects().Where(g => g.activeInHierarchy && g.name == name)
        .Select(g => g.GetComponent<T>()).FirstOrDefault(c => c != null);
    }

    /// <summary>
    /// Writes the scene name, then the non-empty text, interactable buttons and slider values of
    /// each active, visible object, in the order EngineHost.GameObjects yields them.
    /// </summary>
    static void Screen(TextWriter output) {
      output.WriteLine("scene " + SceneManager.GetActiveScene().name);
      foreach (GameObject go in EngineHost.GameObjects().Where(g => g.activeInHierarchy && Shown(g.transform))) {
        Text text = go.GetComponent<Text>();
        // Newlines become " | " so that each entry stays on one output line.
        if (text != null && !string.IsNullOrEmpty(text.text)) output.WriteLine("text " + go.name + ": " + text.text.Replace("\n", " | "));
        Button button = go.GetComponent<Button>();
        // Buttons that cannot be used are left out, while sliders are listed whatever their state.
        if (button != null && button.IsInteractable()) output.WriteLine("button " + go.name);
        Slider slider = go.GetComponent<Slider>();
        if (slider != null) output.WriteLine("slider " + go.name + ": " + slider.value.ToString(CultureInfo.InvariantCulture));
      }
    }

    // Faded out by a CanvasGroup, a thing is on the screen but not seen.
    static bool Shown(Transform t) {
      // Walks from the object up through every parent, so a single CanvasGroup at alpha 0 anywhere
      // above it hides the whole branch.
      for (; t != null; t = t.parent) {
        CanvasGroup group = t.GetComponent<CanvasGroup>();
        if (group != null && group.alpha <= 0f) return false;
      }
      return true;
    }
  }
}
