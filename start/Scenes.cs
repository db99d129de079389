// Builds each scene's objects as the Unity scenes held them (see README, "Scenes").
using UnityEngine;

namespace Start {
  public static partial class Scenes {
    public static void Register() {
      EngineHost.RegisterScene("TitleMenu", TitleMenu);
      EngineHost.RegisterScene("Loading", Loading);
      EngineHost.RegisterScene("Intro", Intro);
      EngineHost.RegisterScene("CharacterCreation", CharacterCreation);
      EngineHost.RegisterScene("Mortuary", Mortuary);
      EngineHost.RegisterScene("InGameScene", InGame);
    }
  }
}
