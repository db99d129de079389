// Builds each scene's objects as the Unity scenes held them (see README, "Scenes").
using UnityEngine;

namespace Start {
  public static partial class Scenes {
    public static void Register() {
      EngineHost.RegisterScene("TitleMenu", TitleMenu);
    }

    static void TitleMenu() {
      GameObject camera = new GameObject("Main Camera");
      camera.tag = "MainCamera";
      camera.AddComponent<Camera>();
    }
  }
}
