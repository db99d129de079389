using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// Starts the program afresh, as `dotnet run --project start` does, with its own data folder,
/// and runs the start's commands on it.
public class Harness {
  public readonly string dataDir;
  readonly StringWriter output = new StringWriter();

  public Harness(string dataDir = null) {
    this.dataDir = dataDir ?? NewDataDir();
    Environment.SetEnvironmentVariable("GAME_DATA_DIR", this.dataDir);
    EngineHost.Reset();
    FreshStatics();
    Console.SetOut(output);
    Start.Program.Boot();
    // Every run's first floor is laid out from one seed; the floors after it take the clock's, as the game does.
    EngineHost.SceneLoaded += (scene, loadMode) => {
      if (scene.name == "InGameScene") GameObject.Find("World").GetComponent<World>().specifiedSeed = 7;
    };
  }

  public static string NewDataDir() {
    return Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
  }

  /// The game's static fields as a new process has them (its settings read from its own data folder).
  /// Reflection runs a static constructor only once, so each is called again through IL.
  public static void FreshStatics() {
    Type[] types = typeof(Game).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters).ToArray();
    foreach (Type type in types)
      foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
        if (!field.IsLiteral && !field.IsInitOnly)
          field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
    foreach (Type type in types.Where(t => t.TypeInitializer != null)) {
      DynamicMethod rerun = new DynamicMethod("cctor", null, Type.EmptyTypes, typeof(Harness).Module, true);
      ILGenerator il = rerun.GetILGenerator();
      il.Emit(OpCodes.Call, type.TypeInitializer);
      il.Emit(OpCodes.Ret);
      ((Action)rerun.CreateDelegate(typeof(Action)))();
    }
  }

  /// Boots and starts a run as the yokai, in the mode (endless by default), on the fixed first floor,
  /// or from a later floor index.
  public static Harness InDungeon(int yokai = 8, GameMode mode = null, int floor = 0) {
    Harness h = new Harness();
    GameManager gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
    gameManager.playerIndex = yokai;
    gameManager.playerName = YokaiIndex.yokai[yokai].givenName = "Tester"; // named, as a capture names it
    gameManager.gameMode = mode ?? new GameMode(GameMode.ENDLESS, 0);
    EngineHost.SceneLoaded += (scene, loadMode) => {
      if (scene.name == "InGameScene") GameObject.Find("Game").GetComponent<Game>().startingLevelIndex = floor;
    };
    SceneManager.LoadScene("InGameScene");
    h.Run("wait 1");
    return h;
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

/// What the tests of a run read: the game, the player's actor, the floor, the four steps.
public abstract class DungeonTestBase {
  protected static readonly Vector3[] Dirs = { new Vector3(1, 0), new Vector3(-1, 0), new Vector3(0, 1), new Vector3(0, -1) };

  protected static Game Game() { return GameObject.Find("Game").GetComponent<Game>(); }
  protected static Actor Player() { return Game().playerMonster; }
  protected static Level Level() { return Game().level; }

  /// A neighbouring step onto open floor: no one there, no door, no map effect (zero if there is none).
  protected static Vector3 FreeDirection() {
    Vector3 at = Player().transform.position;
    return Dirs.FirstOrDefault(d => Player().CanOccupy(at + d) && Level().ActorAt(at + d) == null
      && !Level().doorsByTile.ContainsKey(new Vec2d(at + d)) && Level().EffectsAt(at + d) == null);
  }
}
