/*
 * Runs whole-dungeon scenarios for abilities. Each test enters a run as one yokai through
 * Harness.InDungeon and places monsters beside the player with the World's debug placement. It
 * then feeds the harness scripted commands such as press, click, wait and screen, and checks the
 * text they return along with the actors' stats. Screen output is matched on lines of the form
 * "button Name" and "text Name: value", and the aim's marks are parsed from the sprites command.
 * Some tests set ability levels, cooldowns, SP or HP directly, or use the game's "abi" command,
 * before any input, so the state under test is fixed first.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Abilities, aiming, stances, progression and possession in a run, through the start's builders and commands.
public class AbilityTests : DungeonTestBase {
  static Harness Enter(int yokai, GameMode mode = null) { return Harness.InDungeon(yokai, mode); }

  /// <summary>
  /// Slots count from 1, matching the pressed input names Ability1, Ability2 and so on, so slot 1
  /// reads index 0 of GetAbilities().
  /// </summary>
  static Ability Ability(int slot) { return Player().actionPool.GetAbilities()[slot - 1]; }

  /// A sturdy monster of the given yokai on a free tile next to the player.
  static Actor Monster(int yokai, Vector3 offset, int hp = 100) {
    // The place is the player's position plus the offset, so the tests pass one FreeDirection()
    // step for a neighbour and twice it for a tile two steps out.
    Actor monster = GameObject.Find("World").GetComponent<World>().PlaceMonsterDebug(Game(), Level(), yokai, Player().transform.position + offset);
    monster.stats.hp.SetMax(hp);
    monster.stats.hp.Set(hp);
    return monster;
  }

  /// The tiles the aim marks, read from the `sprites` command.
  static List<Vector2> Trajectory(Harness h) {
    // Each matching line is read as "TrajectorySymbol x,y": the second space-separated field is
    // split on the comma and parsed with the invariant culture, so "3,5" gives (3, 5) whatever the
    // machine's locale.
    return h.Run("sprites TrajectorySymbol").Split('\n').Where(l => l.StartsWith("TrajectorySymbol")).Select(l => {
      string[] xy = l.Split(' ')[1].Split(',');
      return new Vector2(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture));
    }).ToList();
  }

  static bool Wall(Vector2 tile) {
    // mapLayer is indexed row first, [y, x]; a tile with no info counts as a wall, as does one
    // marked not traversable.
    TileMetaInfo info = Level().mapLayer[(int)tile.y, (int)tile.x];
    return info == null || !info.traversable;
  }

  [Fact]
  public void AnAbilityIsAimedConfirmedAndPaidFor() {
    Harness h = Enter(8);
    Actor gaki = Monster(26, FreeDirection());
    h.Run("press Rest", "wait 0.5");
    int sp = Player().stats.sp.currentValue;
    h.Run("press Ability1", "wait 0.3");
    Assert.Contains("button AimConfirmLeft", h.Screen());
    // The cast to Vector2 drops z, and Contains compares with the exact Equals, not the
    // approximate ==, so the marked tile must match the gaki's position exactly.
    Assert.Contains((Vector2)gaki.transform.position, Trajectory(h));
    string log = h.Run("click AimConfirmLeft", "wait 1.5", "screen");
    Assert.DoesNotContain("button AimConfirmLeft", log);
    // Passes when at least the first level's cost was taken from the SP held before the press.
    Assert.True(Player().stats.sp.currentValue <= sp - Ability(1).cost[0], log);
    // The shown cooldown must be the level-0 cooldown minus one; for example, a cooldown of 3 must
    // read "Cooldown: 2".
    Assert.Contains("text Cooldown: " + (Ability(1).cooldown[0] - 1), log);
    // A hit that deals nothing is accepted when the log says "no damage"; the log is the failure
    // message, so a failure prints it whole.
    Assert.True(gaki.stats.hp.currentValue < 100 || log.Contains("no damage"), log);
  }

  [Fact]
  public void CancellingTheAimSpendsNothing() {
    Harness h = Enter(8);
    int sp = Player().stats.sp.currentValue;
    h.Run("press Ability1", "wait 0.3", "click AimCancelLeft", "wait 0.5");
    string screen = h.Screen();
    Assert.DoesNotContain("button AimConfirmLeft", screen);
    // Cancelling brings back the ability bar, whose first button is Ability0.
    Assert.Contains("button Ability0", screen);
    Assert.Equal(sp, Player().stats.sp.currentValue);
    // A cooldown still at 0 shows that the ability was never started.
    Assert.Equal(0, Ability(1).activeCooldown);
  }

  /// Each aiming mode marks only open tiles within its reach: a direction beam stops at the first
  /// wall, a shooting line ends on its target, a radius is the open ring around the shooter, and
  /// the spotlight and inside-area cursors sit on a target in sight.
  [Theory]
  [InlineData(8, 1, 1, 3)]  // direction: aura railgun
  [InlineData(8, 2, 0, 0)]  // line: aura bullet
  [InlineData(9, 3, 2, 0)]  // radius: kaiten
  [InlineData(11, 2, 3, 0)] // spotlight: binding of silence
  [InlineData(13, 3, 4, 0)] // inside area: blind spot
  public void AimingMarksOnlyOpenTilesInReach(int yokai, int slot, int mode, int level) {
    Harness h = Enter(yokai);
    // The abi command takes the 0-based ability index and a level; the level also picks the range
    // value the beam check reads below.
    Game().ProcessCommand("abi " + (slot - 1) + " " + level);
    Vector3 dir = FreeDirection();
    // The target stands two steps out along the free direction, where the line and cursor modes
    // are expected to mark it.
    Actor gaki = Monster(26, dir * 2);
    h.Run("press Rest", "wait 0.5", "press Ability" + slot, "wait 0.3");
    List<Vector2> marked = Trajectory(h);
    Vector2 at = Player().transform.position;
    Assert.NotEmpty(marked);
    if (mode == 1) {
      // A beam goes straight to its range and stops on the first wall, which it hits.
      Vector2 step = marked[0] - at;
      Assert.Equal(1f, step.magnitude);
      // Only the direction row reaches this branch, so the action is cast to the aura railgun;
      // range is indexed by level, so level 3 reads its fourth value.
      int range = ((AuraRailgunAnimated)Player().actionPool.GetAction(slot)).range[level], reach = 0;
      // Walks out until the range is used up or a wall is met, counting the wall tile: with range
      // 3 and a wall two steps out, reach ends at 2, so two tiles must be marked.
      do reach++; while (reach < range && !Wall(at + step * reach));
      Assert.Equal(reach, marked.Count);
      // The last mark may be the wall the beam hits, so only the marks before it must be open.
      Assert.All(marked.Take(reach - 1), tile => Assert.False(Wall(tile), tile + " is a wall"));
    } else if (mode == 2) {
      // A radius is the open tiles of the ring around the shooter.
      int open = 0;
      // Counts the open tiles among the eight neighbours, leaving out the player's own; the marks
      // must equal that count and lie within one tile on both axes.
      for (int x = -1; x <= 1; x++) for (int y = -1; y <= 1; y++) if ((x != 0 || y != 0) && !Wall(at + new Vector2(x, y))) open++;
      Assert.Equal(open, marked.Count);
      Assert.All(marked, tile => Assert.True(Mathf.Abs(tile.x - at.x) <= 1 && Mathf.Abs(tile.y - at.y) <= 1));
    } else {
      // Line, spotlight and inside-area modes: every mark is open and one of them is the gaki's
      // tile.
      Assert.All(marked, tile => Assert.False(Wall(tile), tile + " is a wall"));
      Assert.Contains((Vector2)gaki.transform.position, marked);
    }
    h.Run("click AimCancelLeft", "wait 0.5");
    // Cancelling from any aiming mode must leave the cooldown at 0.
    Assert.Equal(0, Ability(slot).activeCooldown);
  }

  [Fact]
  public void AnAbilityIsRefusedWithoutSpOrOnCooldownAndUsableAgainAfterIt() {
    Harness h = Enter(8);
    // With SP at 0 the press must give the refusal message and open no aim.
    Player().stats.sp.Set(0);
    string refused = h.Run("press Ability1", "wait 0.3", "screen");
    Assert.Contains("Not enough SP.", refused);
    Assert.DoesNotContain("button AimConfirmLeft", refused);

    Player().stats.sp.Set(Player().stats.sp.maximumValue);
    // The test expects each rest to take one turn off, so two rests bring a cooldown of 2 down to
    // 0, after which the aim opens again.
    Ability(1).activeCooldown = 2;
    Assert.DoesNotContain("button AimConfirmLeft", h.Run("press Ability1", "wait 0.3", "screen"));
    h.Run("press Rest", "wait 0.5", "press Rest", "wait 0.5");
    Assert.Equal(0, Ability(1).activeCooldown);
    Assert.Contains("button AimConfirmLeft", h.Run("press Ability1", "wait 0.3", "screen"));
  }

  [Fact]
  public void KillingTheExperienceSpiritLevelsUpAndAPointBuysAnAbilityLevel() {
    Harness h = Enter(8);
    Vector3 dir = FreeDirection();
    // A hitodama with 1 HP is placed on the free neighbour; the test expects stepping into its
    // tile to kill it.
    Actor spirit = GameObject.Find("World").GetComponent<World>().PlaceMonsterDebug(Game(), Level(), YokaiIndex.HITODAMA_ID, Player().transform.position + dir);
    spirit.stats.hp.Set(1);
    int hp = Player().stats.hp.maximumValue, sp = Player().stats.sp.maximumValue;
    h.Run(dir.x != 0 ? "press MoveHorizontal " + dir.x : "press MoveVertical " + dir.y, "wait 1");
    // The progression level becomes 1 while the sheet is expected to read "Lv. 2", one more than
    // the stored level.
    Assert.Equal(1, Player().characterProgression.level);
    Assert.Null(Level().ActorAt(Player().transform.position + dir)); // no new spirit where it died
    Assert.Equal(hp + 1, Player().stats.hp.maximumValue);
    Assert.Equal(sp + 1, Player().stats.sp.maximumValue);
    string sheet = h.Screen();
    Assert.Contains("text PowersLevel: Lv. 2", sheet);
    Assert.Contains("text PointsValue: 1", sheet);
    // The sheet opens on its own after the level-up and keeps input blocked until ClosePowers is
    // clicked.
    Assert.Equal(InputRuler.STATE_BLOCKED, InputRuler.instance.state);

    // Level -1 is the locked state of the second ability; Power1 is its 0-based button, and one
    // point raises it to level 0.
    Assert.Equal(-1, Ability(2).level);
    h.Run("click Power1", "click Upgrade", "wait 0.2");
    Assert.Equal(0, Ability(2).level);
    Assert.Contains("text PointsValue: 0", h.Screen());
    h.Run("click ClosePowers", "wait 0.5");
    Assert.Equal(InputRuler.STATE_DEFAULT, InputRuler.instance.state);
    Assert.Contains("button Ability1", h.Screen());
  }

  [Fact]
  public void AMonsterDropsAnExperienceSpiritOnlyOnceItHasGainedARank() {
    Harness h = Enter(8);
    Vector3 dir = FreeDirection();
    // Two passes on the same tile: first a gaki with no rank, which must leave no spirit, then one
    // levelled up once, which must leave a hitodama where it died.
    for (int ranked = 0; ranked < 2; ranked++) {
      Actor gaki = Monster(26, dir, 1);
      if (ranked == 1) gaki.characterProgression.LevelUp();
      new Attack(50, 1000).Perform(null, Player(), gaki);
      h.Run("wait 1");
      Actor left = Level().ActorAt(Player().transform.position + dir);
      Assert.Equal(ranked == 1, left != null && left.yokaiIndex == YokaiIndex.HITODAMA_ID);
    }
  }

  [Fact]
  public void TheCharacterSheetOpensFromTheMenuWithNothingToBuy() {
    Harness h = Enter(8);
    // Opened from the menu with no level gained, the sheet shows 0 points and no Upgrade button.
    string sheet = h.Run("click ShowMenu", "wait 0.2", "click ShowPowers", "wait 0.3", "screen");
    Assert.Contains("text PowersName: Kitsune", sheet);
    Assert.Contains("text PointsValue: 0", sheet);
    Assert.DoesNotContain("button Upgrade", sheet);
  }

  [Fact]
  public void ATanukiUnlocksAHiddenAbilityThroughTheSkillSelectionAndUsesIt() {
    Harness h = Enter(YokaiIndex.TANUKI_ID);
    // One level-up gives the point that the upgrade spends.
    Player().characterProgression.LevelUp();
    h.Run("wait 0.2", "click Power0", "click Upgrade", "wait 0.2");
    string choice = h.Screen();
    Assert.Contains("button UnlockSkill", choice);
    // Reads the offered skill's name from its "text SkillName: " line, so the unlocked first
    // ability can be matched against it.
    string skill = choice.Split('\n').First(l => l.StartsWith("text SkillName: ")).Substring("text SkillName: ".Length);
    h.Run("click UnlockSkill", "wait 0.2");
    Assert.Equal(0, Ability(1).level);
    Assert.Equal(skill, Ability(1).abilityName);
    Assert.Contains("text AbilityName: " + skill, h.Screen());
    h.Run("click ClosePowers", "wait 0.3");
    Assert.Contains("button Ability0", h.Screen());
  }

  [Fact]
  public void CancellingAStanceEndsItOnTheNextTurn() {
    Harness h = Enter(12);
    // Sets the second ability, pressed as Ability2, to level 0.
    Game().ProcessCommand("abi 1 0");
    Assert.Contains("are meditating", h.Run("press Ability2", "wait 1", "screen"));
    Assert.NotNull(Player().GetComponentInChildren<KiStanceEffect>());
    // ExitAiming asks to end the stance, but the test expects it to end only after the next turn,
    // taken here by resting.
    string log = h.Run("press ExitAiming", "wait 0.3", "press Rest", "wait 0.5", "screen");
    Assert.Contains("no longer meditating", log);
    Assert.Null(Player().GetComponentInChildren<KiStanceEffect>());
  }

  [Fact]
  public void PossessionMovesItemsAndHungerAndTheHostsDeathFallsBackToTheSpirit() {
    Harness h = Enter(YokaiIndex.HITODAMA_ID);
    Actor spirit = Player();
    Vector3 dir = FreeDirection();
    Actor host = Monster(26, dir, 5);
    Item onigiri = ItemIndex.MakeItem(100, spirit.transform.position);
    spirit.GetComponent<Inventory>().AddItem(onigiri);
    // The host must end with between 1200 and 1234 calories, so up to 34 may be spent on the turns
    // taken before and during the possession.
    spirit.GetComponent<Hunger>().calories = 1234;
    // Resting first, then the spirit's first ability is aimed and confirmed on the adjacent host;
    // afterwards Player() must be that host object itself.
    h.Run("press Rest", "wait 0.5", "press Ability1", "wait 0.3", "click AimConfirmLeft", "wait 1.5");
    Assert.Same(host, Player());
    Assert.True(host.GetComponent<Inventory>().Contains(onigiri));
    Assert.InRange(host.GetComponent<Hunger>().calories, 1200, 1234);
    Assert.NotNull(host.GetComponent<HitodamaDeath>());

    Vector3 at = host.transform.position;
    host.stats.hp.Set(1);
    // The killing attack comes from a second gaki; the spirit must come back as the player on the
    // host's tile, carrying the item, with no game over.
    new Attack(50, 1000).Perform(null, Monster(26, FreeDirection()), host);
    h.Run("wait 1");
    Assert.NotSame(host, Player());
    Assert.Equal(YokaiIndex.HITODAMA_ID, Player().yokaiIndex);
    Assert.Equal(at, Player().transform.position);
    Assert.True(Player().GetComponent<Inventory>().Contains(onigiri));
    Assert.DoesNotContain("text GameOverText", h.Screen());
  }

  [Fact]
  public void TheSummonedBossFallsAndTheHuntedYokaiIsCaptured() {
    // A hunt run whose target is yokai 2, which must not be unlocked yet.
    Harness h = Enter(8, new GameMode(GameMode.HUNT, 2));
    Assert.NotEqual(YokaiEntry.State.Unlocked, YokaiIndex.yokai[2].state);
    Vector3 at = Player().transform.position + FreeDirection();
    // The "boss" event with a position is expected to summon Enma at level 12 on that tile.
    EventManager.TriggerEventOneArg("boss", at);
    Actor boss = Level().ActorAt(at);
    Assert.Equal(YokaiIndex.ENMA_ID, boss.yokaiIndex);
    Assert.Equal(12, boss.characterProgression.level);
    boss.stats.hp.Set(1);
    new Attack(1000, 1000).Perform(null, Player(), boss);
    // The Mortuary scene must not load within 2 seconds of the kill, but must load within the next
    // 15.
    Assert.DoesNotContain("scene loaded Mortuary", h.Run("wait 2"));
    try {
      Assert.Contains("scene loaded Mortuary", h.Run("wait 15"));
      Assert.Equal(YokaiEntry.State.Unlocked, YokaiIndex.yokai[2].state);
      Assert.Contains("summoned the yokai", h.Screen());
    } finally {
      Mortuary.hasWon = false; // a static, as a fresh program has it
    }
  }

  /// Every ability of every yokai is performed by that yokai as the player, through the "use
  /// ability" event and, for aimed ones, the aim's confirm, with no exception thrown.
  [Fact]
  public void EveryAbilityOfTheRosterPerformsWithoutAnError() {
    new Harness();
    // The tanuki's hidden abilities borrow these; its own path is the skill selection's test.
    int[] casters = YokaiIndex.yokai.Where(e => e.prefab != null && e.prefab.GetComponent<ActionPool>().actions.Length > 1
      && e.yokaiIndex != YokaiIndex.TANUKI_ID).Select(e => e.yokaiIndex).ToArray();
    // The filtered roster must hold more than 20 casters, so a filter that drops most yokai fails
    // instead of checking almost nothing.
    Assert.True(casters.Length > 20);
    foreach (int yokai in casters) {
      Harness h = Enter(yokai);
      int count = Player().actionPool.GetAbilities().Length;
      for (int slot = 1; slot <= count; slot++) {
        // Before each slot, every ability is raised to at least level 0 with its cooldown cleared,
        // and SP and HP are reset to 60, so using an earlier slot cannot block the next one.
        foreach (Ability ability in Player().actionPool.GetAbilities()) { ability.level = Math.Max(ability.level, 0); ability.activeCooldown = 0; }
        Player().stats.sp.SetMax(60);
        Player().stats.sp.Set(60);
        Player().stats.hp.SetMax(60);
        Player().stats.hp.Set(60);
        // A 200-HP gaki target is placed only when FreeDirection() gives an open neighbour, that
        // is, when it is non-zero.
        if (FreeDirection() != Vector3.zero) Monster(26, FreeDirection(), 200);
        string output = h.Run("press Rest", "wait 0.3", "press Ability" + slot, "wait 0.3");
        // Aimed abilities are confirmed; ones that open no aim go straight to the wait.
        if (h.Screen().Contains("button AimConfirmLeft")) output += h.Run("click AimConfirmLeft");
        output += h.Run("wait 4");
        // An aim still open after the 4 seconds is cancelled, so the next slot starts from the
        // ability bar.
        if (h.Screen().Contains("button AimConfirmLeft")) output += h.Run("click AimCancelLeft", "wait 1");
        // Any output line containing "Exception" fails the test, naming the yokai and the slot.
        Assert.False(output.Contains("Exception"), Player().name + " ability " + slot + ": " + output);
      }
    }
  }
}
