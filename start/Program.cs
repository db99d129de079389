// The start: does the host's part of the engine — registers the scene builders, loads the title menu
// and runs frames, reading the commands of the README from standard input.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Start {
  public static class Program {
    public static int Main(string[] args) {
      Boot();
      string line;
      while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null) {
        if (!Commands.Run(line, Console.Out)) break;
      }
      return 0;
    }

    /// Registers every scene, loads TitleMenu and runs its first frames, as the player would see it.
    public static void Boot() {
      Scenes.Register();
      EngineHost.SceneLoaded += (scene, mode) => Console.WriteLine("scene loaded " + scene.name);
      SceneManager.LoadScene("TitleMenu");
      EngineHost.Wait(1f);
    }
  }
}
