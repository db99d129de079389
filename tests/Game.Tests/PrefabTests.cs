using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The prefabs the scenes held: the roster and the indices, made through the game's own make calls.
public class PrefabTests {
  // Boots the title (the persistent roster) and puts the four in-game indices in a scene.
  static Harness Boot() {
    Harness harness = new Harness();
    EngineHost.Build(() => {
      Start.Prefabs.ItemIndex();
      Start.Prefabs.StatusEffectIndex();
      Start.Prefabs.EffectIndex();
      Start.Prefabs.DecorIndex();
    });
    EngineHost.Frame();
    return harness;
  }

  [Fact]
  public void EveryPrefabTheCodeMakesByIndexCanBeMade() {
    Boot();
    System.IO.StringWriter log = new System.IO.StringWriter();
    System.Console.SetOut(log);
    Assert.Equal(28, YokaiIndex.yokai.Length);
    List<Object> made = new List<Object>();
    for (int i = 0; i < YokaiIndex.yokai.Length; i++) {
      if (i == YokaiIndex.RANDOM_YOKAI_ID) continue;
      Actor actor = YokaiIndex.MakeYokai(i);
      Assert.Equal(i, actor.yokaiIndex);
      made.Add(actor);
    }
    foreach (int category in new[] { 0, 100, 200, 300, 400, 500, 600 })
      foreach (int code in ItemIndex.GetIds(category)) made.Add(ItemIndex.MakeItem(code, Vector3.zero));
    for (int i = 0; i < 36; i++) made.Add(StatusEffectIndex.MakeStatusEffect(i));
    for (int i = 0; i < 22; i++) made.Add(EffectIndex.MakeEffect(i, Vector3.zero));
    for (int i = 0; i < 15; i++) made.Add(DecorIndex.MakeDecor(i, Vector3.zero));
    EngineHost.Frame();
    EngineHost.Frame();
    Assert.All(made, m => Assert.True(m != null));
    Assert.DoesNotContain("Exception", log.ToString());
  }

  [Fact]
  public void EveryTanukiStyleBorrowsAbilitiesOfItsPoolTypes() {
    Boot();
    for (int style = 0; style < YokaiIndex.instance.tanukiBrains.Length; style++) {
      Actor tanuki = YokaiIndex.MakeYokai(YokaiIndex.TANUKI_ID);
      EngineHost.Frame();
      ((TanukiBrain)tanuki.brain).SetSubBrain(style, false);
      foreach (AnimatedAction action in YokaiIndex.MakeSubBrain(style).abilities) Assert.NotEqual(-1, AbilityIndex.FindIndex(action));
      for (int slot = 1; slot <= 4; slot++) Assert.True(((HiddenAbility)tanuki.actionPool.GetAction(slot)).IsUnlocked());
    }
  }

  [Theory]
  [InlineData(YokaiIndex.HITODAMA_ID)]
  [InlineData(YokaiIndex.TANUKI_ID)]
  [InlineData(21)]
  public void AYokaiCanBePlayedOnAFloorOfMonsters(int yokai) {
    Harness h = new Harness();
    GameManager gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
    gameManager.playerIndex = yokai;
    gameManager.gameMode = new GameMode(GameMode.ENDLESS, 0);
    UnityEngine.SceneManagement.SceneManager.LoadScene("InGameScene");
    string log = h.Run("wait 2", "press MoveHorizontal 1", "wait 1", "press Rest", "wait 1", "screen");
    Assert.DoesNotContain("Exception", log);
    Assert.Contains("scene InGameScene", log);
    Assert.Contains("text HPText: ", log);
  }

  /// The dungeon as an immortal kitsune; `free` is a free tile next to the player (as an offset).
  static Harness Dungeon(out Game game, out Vector3 free) {
    Harness h = Harness.InDungeon();
    Game g = game = GameObject.Find("Game").GetComponent<Game>();
    game.ProcessCommand("god 1");
    Vector3 at = game.playerMonster.transform.position;
    free = new[] { new Vector3(1, 0), new Vector3(-1, 0), new Vector3(0, 1), new Vector3(0, -1) }
      .First(d => g.playerMonster.CanOccupy(at + d) && g.level.ActorAt(at + d) == null);
    return h;
  }

  [Fact]
  public void AMonsterInSightAndHarmfulGroundLogNoErrors() {
    Harness h = Dungeon(out Game game, out Vector3 free);
    Vector3 at = game.playerMonster.transform.position;
    // A yuki-onna (its state icon, alert sound and freezing breath) next to the player, who stands
    // in a slimy pool beside a snow patch (their hurt sounds).
    game.ProcessCommand("mon 21 " + free.x + " " + free.y);
    game.ProcessCommand("eff 2 0 0");
    game.ProcessCommand("eff 3 " + free.x + " " + free.y);
    Actor yukiOnna = game.level.ActorAt(at + free);
    string log = h.Run("press Rest", "wait 1", "press Rest", "wait 1", "press Rest", "wait 1", "press Rest", "wait 1");
    Assert.DoesNotContain("Error", log);
    Assert.DoesNotContain("Exception", log);
    Assert.NotNull(yukiOnna.GetComponentsInChildren<SpriteRenderer>().FirstOrDefault(r => r.name.StartsWith("attackingIcon")));
    Assert.True(game.playerMonster.stats.hp.currentValue < game.playerMonster.stats.hp.maximumValue);
  }

  [Fact]
  public void StatusMessagesTakeThePlayersVerbForm() {
    Harness h = Dungeon(out Game game, out Vector3 free);
    game.ProcessCommand("mon 20 " + free.x + " " + free.y);
    game.ProcessCommand("sef 0 0 15 5");
    game.ProcessCommand("sef " + free.x + " " + free.y + " 15 5");
    string log = h.Screen();
    Assert.Contains("You are meditating.", log);
    Assert.Contains(game.level.ActorAt(game.playerMonster.transform.position + free).GetName() + " is meditating.", log);
  }
}
