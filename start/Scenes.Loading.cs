// The loading screen between the menus and the dungeon: a bar and a hint.
using UnityEngine;

namespace Start {
  public static partial class Scenes {
    static void Loading() {
      Basics();
      Sound();
      LoadingScreen screen = Make.Ui("LoadingCanvas", null).AddComponent<LoadingScreen>();
      screen.loadingBar = Make.Ui("LoadingBar", screen.transform).AddComponent<UnityEngine.UI.Slider>();
      screen.hint = Make.Text("Hint", screen.transform);
      screen.loadingHints = new[] { "loading_hint_stairs", "loading_hint_rest", "loading_hint_possess" };
      screen.finishedLoadingColor = Color.white;
    }
  }
}
