// Small helpers the scene and prefab builders share: objects, UI elements and blank art.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Start {
  public static class Make {
    public static GameObject Object(string name, Transform parent = null) {
      GameObject go = new GameObject(name);
      if (parent != null) go.transform.SetParent(parent, false);
      return go;
    }

    public static T Add<T>(string name, Transform parent = null) where T : Component {
      return Object(name, parent).AddComponent<T>();
    }

    /// A UI object: a RectTransform under the parent.
    public static GameObject Ui(string name, Transform parent) {
      GameObject go = Object(name, parent);
      go.AddComponent<RectTransform>();
      return go;
    }

    public static Text Text(string name, Transform parent, string text = "") {
      Text label = Ui(name, parent).AddComponent<Text>();
      label.text = text;
      return label;
    }

    public static Button Button(string name, Transform parent, UnityAction onClick = null) {
      GameObject go = Ui(name, parent);
      go.AddComponent<Image>();
      Button button = go.AddComponent<Button>();
      if (onClick != null) button.onClick.AddListener(onClick);
      return button;
    }

    public static Sprite Art(string name) {
      return new Sprite(name);
    }

    /// An animator controller with clips of these names and lengths; a clip with an event name, e.g.
    /// ("Attack", 0.3f, "PerformSavedAction"), sends that animation event at its end.
    public static RuntimeAnimatorController Clips(params (string name, float length, string evt)[] clips) {
      RuntimeAnimatorController controller = new RuntimeAnimatorController();
      AnimationClip[] made = new AnimationClip[clips.Length];
      for (int i = 0; i < clips.Length; i++) {
        made[i] = new AnimationClip { name = clips[i].name, length = clips[i].length };
        if (clips[i].evt != null) made[i].AddEvent(new AnimationEvent { time = clips[i].length, functionName = clips[i].evt });
      }
      controller.animationClips = made;
      return controller;
    }
  }
}
