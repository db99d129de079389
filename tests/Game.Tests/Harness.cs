using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// Starts the program afresh, as `dotnet run --project start` does, with its own data folder,
/// and runs the start's commands on it.
public class Harness {
  public readonly string dataDir;
  readonly StringWriter output = new StringWriter();

  public Harness(string dataDir = null) {
    this.dataDir = dataDir ?? Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
    Environment.SetEnvironmentVariable("GAME_DATA_DIR", this.dataDir);
    EngineHost.Reset();
    // A fresh program reads its settings from its own data folder.
    typeof(Persistence).TypeInitializer.Invoke(null, null);
    Console.SetOut(output);
    Start.Program.Boot();
  }

  /// Runs the commands and returns what they printed (Debug.Log lines and scene loads included).
  public string Run(params string[] commands) {
    int start = output.GetStringBuilder().Length;
    foreach (string command in commands) Start.Commands.Run(command, output);
    return output.ToString().Substring(start);
  }

  public string Screen() {
    return Run("screen");
  }
}
