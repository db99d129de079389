/*
 * Builds the item, status-effect, effect and decor indices inside the engine host after the title
 * boots, then calls each index's make method over a range of ids and checks that every result
 * exists and that no exception text reached the console. A second test switches a tanuki through
 * each brain style, checks that each style's abilities are known to the ability index, and checks
 * that action-pool slots 1 to 4 are unlocked.
 */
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
    // Console output is captured here so the final assert can scan everything written during the
    // makes and the frames that follow for the word "Exception".
    System.IO.StringWriter log = new System.IO.StringWriter();
    System.Console.SetOut(log);
    Assert.Equal(28, YokaiIndex.yokai.Length);
    List<Object> made = new List<Object>();
    for (int i = 0; i < YokaiIndex.yokai.Length; i++) {
      // The random-slot id is the one roster index not passed to MakeYokai, and every other index
      // must come back as an actor carrying that same index.
      if (i == YokaiIndex.RANDOM_YOKAI_ID) continue;
      Actor actor = YokaiIndex.MakeYokai(i);
      Assert.Equal(i, actor.yokaiIndex);
      made.Add(actor);
    }
    // Item ids come from ItemIndex.GetIds for each listed category, so the item count follows the
    // index, unlike the fixed counts 36, 22 and 15 used below.
    foreach (int category in new[] { 0, 100, 200, 300, 400, 500, 600 })
      foreach (int code in ItemIndex.GetIds(category)) made.Add(ItemIndex.MakeItem(code, Vector3.zero));
    for (int i = 0; i < 36; i++) made.Add(StatusEffectIndex.MakeStatusEffect(i));
    for (int i = 0; i < 22; i++) made.Add(EffectIndex.MakeEffect(i, Vector3.zero));
    for (int i = 0; i < 15; i++) made.Add(DecorIndex.MakeDecor(i, Vector3.zero));
    // Two frames run after all the makes, so errors raised while the made objects update are also
    // captured before the log is checked.
    EngineHost.Frame();
    EngineHost.Frame();
    Assert.All(made, m => Assert.True(m != null));
    Assert.DoesNotContain("Exception", log.ToString());
  }

  [Fact]
  public void EveryTanukiStyleBorrowsAbilitiesOfItsPoolTypes() {
    Boot();
    for (int style = 0; style < YokaiIndex.instance.tanukiBrains.Length; style++) {
      // Each pass makes a fresh tanuki and runs a frame before its brain is cast to TanukiBrain
      // and switched, and the ability check reads a separately made sub-brain of the same style.
      Actor tanuki = YokaiIndex.MakeYokai(YokaiIndex.TANUKI_ID);
      EngineHost.Frame();
      ((TanukiBrain)tanuki.brain).SetSubBrain(style, false);
      foreach (AnimatedAction action in YokaiIndex.MakeSubBrain(style).abilities) Assert.NotEqual(-1, AbilityIndex.FindIndex(action));
      for (int slot = 1; slot <= 4; slot++) Assert.True(((HiddenAbility)tanuki.actionPool.GetAction(slot)).IsUnlocked());
    }
  }
}
