/*
 * Drives whole dungeon runs through a Harness. Each test boots the program and enters a run. It
 * then sends key presses, clicks and waits as text commands, and checks the printed screen dump,
 * the sprite list or the live game objects. The helpers all reach the Game object found by name,
 * so they work only after the harness has loaded the in-game scene. The setup helpers MovePlayer,
 * ClearGround and PutItem change the level directly, then refresh visibility or fire the update
 * events that the slots and drawers listen for.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

// The dungeon jobs of InGameScene, run through the start's builders and commands.
public class DungeonTests : DungeonTestBase {
  /// <summary>
  /// Every dungeon test starts from a new harness in InDungeon's default run: yokai 8, endless
  /// mode, floor index 0, with the first floor laid out from the harness's fixed seed.
  /// </summary>
  static Harness Enter() { return Harness.InDungeon(); }

  static string Press(Harness h, Vector3 dir) {
    // Picks the axis by whichever component is non-zero, so (0,-1) sends "press MoveVertical -1".
    // A zero vector, which FreeDirection returns when no step is open, falls through to
    // MoveVertical 0. The result holds only what the press and the 1.5 second wait printed.
    return h.Run(dir.x != 0 ? "press MoveHorizontal " + dir.x : "press MoveVertical " + dir.y, "wait 1.5");
  }

  /// Sets the player down on a tile at once (a test's setting, not a move).
  static void MovePlayer(Vector3 to) {
    Player().SetPosition(to, true);
    // Recomputes the level's visibility from the player's field of view, so it matches the new
    // tile and not the old one.
    Level().RefreshVisibility(Player().fov);
  }

  /// Takes away what lies under the player, so the tests' items are the only ones there.
  static void ClearGround() {
    Pile pile = Level().ItemsAt(Player().transform.position);
    // ToList copies the pile first, so the loop does not walk a collection that the removals may
    // change. A null pile means the tile holds nothing.
    if (pile != null) foreach (Item item in pile.GetItems().ToList()) Level().RemoveItem(item);
  }

  static Item PutItem(int code, Vector3 at) {
    Item item = ItemIndex.MakeItem(code, at);
    Level().AddItem(item);
    // Fires "inventory update" so its listeners see the new item before the next command.
    EventManager.TriggerEventNoArgs("inventory update");
    return item;
  }

  [Fact]
  public void ANewGameFromTheTitleStartsARunOnTheFirstFloorThatTakesInput() {
    Harness h = new Harness();
    // Goes the way a player does: title, skip, cell 8 of the selection grid, select, confirm the
    // mode. Each wait gives the next scene or panel time to appear.
    h.Run("click NewGame", "wait 1", "click Skip", "wait 25", "click Cell8", "wait 0.5", "click Select", "wait 1",
      "click GameModeOk", "wait 5");
    string screen = h.Screen();
    Assert.Contains("text LogText: Welcome to the dungeon.", screen);
    Assert.Contains("text FloorLabel: floor 1", screen);
    Assert.Contains("text Hunger: Satiated", screen);
    Assert.Contains("text Name: Kitsune", screen);
    // The backreference \1 requires current and maximum HP to be the same number, so the run
    // starts at full health.
    Assert.Matches("text HPText: (\\d+)/\\1", screen);
    Vector3 start = Player().transform.position;
    // The sprites command must list the player's object at the same x,y as its transform.
    Assert.Contains(Player().name + " " + start.x + "," + start.y, h.Run("sprites " + Player().name));
    Vector3 dir = FreeDirection();
    Press(h, dir);
    // The step uses a direction FreeDirection found open, so the player lands exactly one tile
    // away.
    Assert.Equal(start + dir, Player().transform.position);
  }

  [Fact]
  public void TheLogMinimapZoomDrawersMenuAndHelpAnswerTheirKeys() {
    Harness h = Enter();
    h.Run("press ToggleLog", "wait 0.5");
    Assert.Equal(InputRuler.STATE_LOG, InputRuler.instance.state);
    Assert.Contains("LogScrollbar", h.Run("sprites LogScrollbar"));
    h.Run("press ToggleLog", "wait 0.5");
    Assert.Equal(InputRuler.STATE_DEFAULT, InputRuler.instance.state);

    h.Run("press ToggleMap", "wait 0.5");
    Assert.Contains("BigMinimap", h.Run("sprites BigMinimap"));
    // With the big map open, no small-minimap sprite named SmallMinimapLeft is listed.
    Assert.DoesNotContain("SmallMinimapLeft", h.Run("sprites SmallMinimap"));

    float size = Camera.main.orthographicSize;
    h.Run("press Zoom 100", "wait 0.2");
    // Zoom 100 asks for far more than the camera takes; the asserts expect the size to stop at
    // 15.5, with the same value stored in Persistence.zoom.
    Assert.Equal(15.5f, Camera.main.orthographicSize);
    Assert.Equal(15.5f, Persistence.zoom);
    Assert.True(size < 15.5f);
    Persistence.zoom = 0;

    Collapser inventory = GameObject.Find("InventoryLeft").GetComponent<Collapser>();
    h.Run("press OpenInventory", "wait 0.5");
    // The drawer is checked through its Collapser flag rather than through the screen dump.
    Assert.False(inventory.isCollapsed);
    h.Run("press CloseInventory", "wait 0.5");
    Assert.True(inventory.isCollapsed);

    h.Run("press Menu", "wait 0.5");
    Assert.Contains("button GiveUp", h.Screen());
    h.Run("click Help", "wait 0.2");
    // Help replaces the menu: GiveUp leaves the screen and the help topic buttons appear.
    Assert.DoesNotContain("button GiveUp", h.Screen());
    Assert.Contains("button HelpMoving", h.Screen());
    h.Run("click HelpMoving", "wait 0.2");
    Assert.Contains("text HelpTopicMovingText: Move with the arrow keys.", h.Screen());
  }

  [Fact]
  public void AStepMovesOntoFloorAndAStepIntoAWallIsRefused() {
    Harness h = Enter();
    Vector3 start = Player().transform.position;
    // Takes the first of the four steps whose tile is not traversable. mapLayer is indexed [y, x],
    // and First throws if the start has no wall beside it.
    Vector3 wall = Dirs.First(d => !Level().mapLayer[(int)(start.y + d.y), (int)(start.x + d.x)].traversable);
    Press(h, wall);
    // A refused step leaves the player on its tile.
    Assert.Equal(start, Player().transform.position);
    Vector3 free = FreeDirection();
    Press(h, free);
    Assert.Equal(start + free, Player().transform.position);
  }

  [Fact]
  public void WalkingIntoAMonsterAttacksItAndIntoAnAllySwapsPlaces() {
    Harness h = Enter();
    Vector3 start = Player().transform.position;
    Vector3 dir = FreeDirection();
    // Puts monster code 26 on the free neighbouring tile with 100 of 100 HP, so one blow is not
    // expected to kill it.
    Actor monster = GameObject.Find("World").GetComponent<World>().PlaceMonsterDebug(Game(), Level(), 26, start + dir);
    monster.stats.hp.SetMax(100);
    monster.stats.hp.Set(100);
    string log = Press(h, dir);
    Assert.Equal(start, Player().transform.position);
    // A swing may miss, so either the monster lost HP or the screen shows the miss message. The
    // press's output serves as the failure message.
    Assert.True(monster.stats.hp.currentValue < 100 || h.Screen().Contains("You miss Gaki"), log);
    // Its brain answers on its turn.
    Assert.Matches("Gaki (hits|misses) you", h.Screen());

    ((MonsterBrain)monster.brain).SetTeam(0);
    // With its brain set to team 0 the monster is an ally. Walking into it swaps places, so the
    // player ends on its tile and its HP stays at 100.
    monster.stats.hp.Set(100);
    monster.SetPosition(start + dir, true);
    Press(h, dir);
    Assert.Equal(start + dir, Player().transform.position);
    Assert.Equal(100, monster.stats.hp.currentValue);
  }

  [Fact]
  public void AHitDealsItsDamageLessArmourAndAMissNone() {
    Harness h = Enter();
    Vector3 at = Player().transform.position + FreeDirection();
    Actor monster = GameObject.Find("World").GetComponent<World>().PlaceMonsterDebug(Game(), Level(), 26, at);
    monster.stats.hp.SetMax(100);
    monster.stats.hp.Set(100);
    int armour = monster.stats.Armour();
    // With 1000 as the second argument the attack is expected to hit, and with -1000 to miss.
    // Perform returns the Info whose hit flag is read.
    Attack.Info hit = new Attack(10, 1000).Perform(null, Player(), monster);
    h.Run("wait 0.5");
    Assert.True(hit.hit);
    // Worked example: with armour 3, a 10-damage hit leaves 100 - (10 - 3) = 93. Armour of 10 or
    // more makes Mathf.Max clamp the loss to 0.
    Assert.Equal(100 - Mathf.Max(0, 10 - armour), monster.stats.hp.currentValue);
    Attack.Info miss = new Attack(10, -1000).Perform(null, Player(), monster);
    h.Run("wait 0.5");
    Assert.False(miss.hit);
    // The miss leaves HP where the hit put it.
    Assert.Equal(100 - Mathf.Max(0, 10 - armour), monster.stats.hp.currentValue);
  }

  [Fact]
  public void WalkingIntoAClosedDoorOpensItWithoutMoving() {
    Harness h = Enter();
    // Takes the first door the level indexes by tile, so the floor needs at least one door.
    var door = Level().doorsByTile.First();
    Vector3 doorPos = door.Value.transform.position;
    // Finds a d such that the tile at doorPos - d is walkable and empty. A step by d from there
    // walks into the door.
    Vector3 dir = Dirs.First(d => Level().mapLayer[(int)(doorPos.y - d.y), (int)(doorPos.x - d.x)].traversable
      && Level().ActorAt(doorPos - d) == null);
    MovePlayer(doorPos - dir);
    string log = Press(h, dir);
    Assert.True(door.Value.isOpened);
    // Opening uses up the step: the player stays on its own tile.
    Assert.Equal(doorPos - dir, Player().transform.position);
    // The message may print during the press or remain on screen afterwards, so both are searched.
    Assert.Contains("open the door", log + h.Screen());
  }

  [Fact]
  public void TheUseKeyWithSeveralThingsAtHandAndTheInventoryKeyFocusTheSlotsAndSubmitOne() {
    Harness h = Enter();
    ClearGround();
    Vector3 at = Player().transform.position;
    // Two items lie on the player's tile, so Use opens the slots to choose from.
    PutItem(100, at);
    PutItem(0, at);
    h.Run("wait 0.2", "press Use", "wait 0.5");
    Assert.Equal(InputRuler.STATE_INVENTORY, InputRuler.instance.state);
    // Focus lands on a ground slot, whose object name begins with GroundLeft.
    Assert.StartsWith("GroundLeft", EventSystem.current.currentSelectedGameObject.name);
    // A second Use submits the focused slot and opens that item's info panel.
    Assert.Contains("text InfoTitleLeft: ", h.Run("press Use", "wait 1", "screen"));

    // Cancels the panel, then Get takes one item, so exactly one is carried.
    h.Run("click InfoCancelLeft", "wait 0.5", "press Get", "wait 1");
    Assert.Equal(1, Player().GetComponent<Inventory>().Count);
    h.Run("press Inventory", "wait 0.5");
    // The Inventory key focuses the first inventory slot.
    Assert.Equal("InventoryLeft0", EventSystem.current.currentSelectedGameObject.name);
    Assert.Contains("text InfoTitleLeft: ", h.Run("press Use", "wait 1", "screen"));
  }

  [Fact]
  public void WaitingPassesATurnInPlace() {
    Harness h = Enter();
    Vector3 start = Player().transform.position;
    int turns = 0;
    // Counts level ticks through levelTickEvent. One rest must raise exactly one tick and not move
    // the player.
    Game().levelTickEvent.AddListener(level => turns++);
    h.Run("press Rest", "wait 0.5");
    Assert.Equal(start, Player().transform.position);
    Assert.Equal(1, turns);
  }

  [Fact]
  public void PickUpInspectEatAndDropThroughTheDrawers() {
    Harness h = Enter();
    ClearGround();
    Vector3 at = Player().transform.position;
    PutItem(100, at);
    h.Run("wait 0.2", "press Get", "wait 1");
    Assert.Equal(1, Player().GetComponent<Inventory>().Count);
    Assert.Contains("You pick up", h.Screen());
    h.Run("click InventoryLeft0", "wait 0.5");
    Assert.Contains("text InfoTitleLeft: ", h.Screen());
    // Calories are set low first, so eating shows as a rise above 100.
    Player().GetComponent<Hunger>().calories = 100;
    h.Run("click InfoUseLeft", "wait 1");
    // Using the item consumes it and empties the inventory.
    Assert.Equal(0, Player().GetComponent<Inventory>().Count);
    Assert.True(Player().GetComponent<Hunger>().calories > 100);

    PutItem(100, at);
    // Get and then Drop in one run puts the item back on the tile, where the pile counts one item.
    h.Run("wait 0.2", "press Get", "wait 1", "press Drop", "wait 1");
    Assert.Equal(0, Player().GetComponent<Inventory>().Count);
    Assert.Equal(1, Level().ItemsAt(at).ItemCount());
    Assert.Contains("You drop", h.Screen());
  }

  [Fact]
  public void AnItemThatDoesNotFitTheInventoryStaysOnTheGround() {
    Harness h = Enter();
    ClearGround();
    Inventory inventory = Player().GetComponent<Inventory>();
    Vector3 at = Player().transform.position;
    // Fills every slot directly, bypassing the ground, so the next Get finds no room.
    for (int i = 0; i < inventory.size; i++) inventory.AddItem(ItemIndex.MakeItem(100, at));
    PutItem(100, at);
    h.Run("wait 0.2", "press Get", "wait 1");
    Assert.Equal(inventory.size, inventory.Count);
    // The Get fails: the inventory stays full and the item stays on the tile.
    Assert.Equal(1, Level().ItemsAt(at).ItemCount());
  }

  [Fact]
  public void AnAmuletTakenIntoTheInventoryIsEquipped() {
    Harness h = Enter();
    ClearGround();
    Item amulet = PutItem(0, Player().transform.position);
    string log = h.Run("wait 0.2", "press Get", "wait 1");
    Assert.True(Player().GetComponent<Inventory>().Contains(amulet));
    // The expected text is looked up by the item's equipMessageKey. Only its first five characters
    // are matched, and Substring throws if it is shorter than five.
    string message = LocalizationManager.instance.GetLocalizedValue(amulet.GetComponent<Equippable>().equipMessageKey);
    Assert.Contains(message.Substring(0, 5), h.Screen());
  }

  [Fact]
  public void HungerGoesThroughItsStagesAsCaloriesRunOut() {
    Harness h = Enter();
    Hunger hunger = Player().GetComponent<Hunger>();
    string last = null;
    int stages = 0;
    // Steps calories down by a twentieth of the maximum, with a rest after each step so the status
    // line updates. A maximum of 6000 gives steps of 300 and 21 readings from 6000 to 0. A maximum
    // below 20 makes the step 0.
    for (int calories = hunger.maxCalories; calories >= 0; calories -= hunger.maxCalories / 20) {
      hunger.calories = calories;
      h.Run("press Rest", "wait 1");
      // Takes the Hunger line of the dump; First throws if the line is missing.
      string status = h.Screen().Split('\n').First(l => l.StartsWith("text Hunger: "));
      // Counts each change of the line, so every stage passed is counted once.
      if (status != last) { stages++; last = status; }
    }
    Assert.Contains("Starving", last);
    Assert.True(stages >= 4, "stages seen: " + stages);
    // A meal from starving to stuffed in one turn, then back to satiated: the regeneration is as before.
    HpRegen regen = Player().GetComponent<HpRegen>();
    float rate = regen.basicRate;
    hunger.calories = hunger.maxCalories;
    h.Run("press Rest", "wait 1");
    // At full calories the rate must be the earlier one plus stuffedModifier, compared to four
    // decimal places.
    Assert.Equal(rate + hunger.stuffedModifier, regen.basicRate, 4);
    hunger.calories = 4000;
    h.Run("press Rest", "wait 1");
    // After dropping to 4000 calories, the satiated stage of the comment above, the modifier must
    // be gone and regeneration unblocked.
    Assert.Equal(rate, regen.basicRate, 4);
    Assert.False(regen.hungerBlocked);
  }

  [Fact]
  public void ABearTrapNextToThePlayerIsDisarmedAndArmedFromTheInteractionsDrawer() {
    Harness h = Enter();
    Vector3 at = Player().transform.position + FreeDirection();
    // Builds a bear trap on the free neighbouring tile, initialises it for this level and adds it
    // to the level. The event after it lets the interactions drawer list the trap.
    Effect trap = EffectIndex.MakeEffect(EffectIndex.BEARTRAP, at);
    trap.Init(null, Level());
    Level().AddEffect(trap);
    EventManager.TriggerEventNoArgs("interactions update");
    Beartrap beartrap = trap.GetComponent<Beartrap>();
    // Records the starting state. Each click on the first slot toggles isDisarmed, so two clicks
    // restore it.
    bool armed = !beartrap.isDisarmed;
    h.Run("click InteractionsLeft0", "wait 0.5");
    Assert.Equal(armed, beartrap.isDisarmed);
    h.Run("click InteractionsLeft0", "wait 0.5");
    Assert.Equal(armed, !beartrap.isDisarmed);
    // Sprung under the player, the trap lies disarmed with no trap item; a step off still lists it.
    Vector3 dir = at - Player().transform.position;
    // Stepping onto the trap's tile springs it, and it lies disarmed afterwards.
    Press(h, dir);
    Assert.True(beartrap.isDisarmed);
    // Three rests, then a step back the way the player came. All their output is collected so the
    // check can find no exception in it.
    string log = h.Run("press Rest", "wait 1", "press Rest", "wait 1", "press Rest", "wait 1") + Press(h, -dir);
    Assert.Equal(at - dir, Player().transform.position);
    Assert.DoesNotContain("Exception", log);
    // The first slot must still hold this same trap, reached through the slot's
    // StackableButton.thing.
    Assert.Same(trap, GameObject.Find("InteractionsLeft0").GetComponent<StackableButton>().thing.GetComponent<Beartrap>());
  }

  [Fact]
  public void StairsLeadToANewFloorAndBackToTheSnapshottedOne() {
    Harness h = Enter();
    ClearGround();
    Level first = Level();
    // Takes the first stairs with a positive direction.
    Stairs down = first.stairsList.First(s => s.direction > 0);
    // Keeps the dropped item's position, to check later that the first floor came back with it.
    Vector3 item = PutItem(100, Player().transform.position).transform.position;
    MovePlayer(down.transform.position);
    string log = h.Run("press Rest", "wait 1.5", "press Use", "wait 2");
    // currentLevelIndex counts from 0, so 1 is the floor labelled floor 2. The log and screen form
    // the failure message.
    Assert.True(1 == Game().currentLevelIndex, log + h.Screen());
    Assert.NotSame(first, Level());
    Assert.Contains("text FloorLabel: floor 2", h.Screen());

    // Back up by the stairs' slot in the interactions drawer, whatever else this floor puts at hand.
    string slot = EngineHost.GameObjects().First(g => g.activeInHierarchy && g.name.StartsWith("InteractionsLeft")
      && g.GetComponent<StackableButton>()?.thing?.GetComponent<Stairs>() != null).name;
    h.Run("click " + slot, "wait 2");
    Assert.Equal(0, Game().currentLevelIndex);
    // The first floor is restored: same seed, the player on the stairs it left by, and the item
    // still on its tile.
    Assert.Equal(first.levelSeed, Level().levelSeed);
    Assert.Equal(down.transform.position, Player().transform.position);
    Assert.Equal(1, Level().ItemsAt(item).ItemCount());
  }

  [Fact]
  public void SaveAndQuitThenContinueRestoresTheRun() {
    Harness h = Enter();
    YokaiIndex.SaveYokaiInfo();
    // Takes a step first, so the restored position is one the player moved to.
    h.Run("press MoveHorizontal " + FreeDirection().x, "wait 0.5");
    Vector3 at = Player().transform.position;
    int seed = Level().levelSeed;
    // Quit then SaveAndQuit returns to the title and leaves a current game on disk.
    h.Run("press Menu", "wait 0.2", "click Quit", "click SaveAndQuit", "wait 1");
    Assert.Contains("scene TitleMenu", h.Screen());
    Assert.True(Persistence.IsCurrentGamePresent());

    // A new Harness on the same data folder resets the engine and the static fields, so only what
    // was saved to disk carries over.
    h = new Harness(h.dataDir); // the program started again
    string log = h.Screen() + h.Run("click Continue", "wait 4");
    Assert.True(h.Screen().Contains("scene InGameScene"), log);
    Assert.Equal(at, Player().transform.position);
    Assert.Equal(seed, Level().levelSeed);
    Assert.Contains("Welcome to the dungeon.", h.Screen());
  }

  [Fact]
  public void GivingUpEndsTheRunInTheMortuaryAndPostsTheScore() {
    Harness h = Enter();
    ((PlayerBrain)Player().brain).score = 42;
    // With the score set on the player's brain, giving up must show the game-over text and remove
    // the current game from persistence.
    h.Run("press Menu", "wait 0.2", "click GiveUp", "wait 2");
    Assert.Contains("text GameOverText: Your journey ends here.", h.Screen());
    Assert.False(Persistence.IsCurrentGamePresent());
    h.Run("click GameOverContinue", "wait 1");
    Assert.Contains("scene Mortuary", h.Screen());
    string posted = File.ReadAllText(Path.Combine(h.dataDir, "score-server.csv"));
    // The score post lands in score-server.csv in the data folder. The row must hold yokai 8,
    // score 42 and the name Tester set by InDungeon.
    Assert.Contains(",8,42,Tester", posted);
  }

  [Fact]
  public void DeathEndsTheRunWithTheKillerInTheComment() {
    Harness h = Enter();
    Vector3 at = Player().transform.position + FreeDirection();
    Actor monster = GameObject.Find("World").GetComponent<World>().PlaceMonsterDebug(Game(), Level(), 26, at);
    // With one HP left, a 50-damage attack expected to hit kills the player.
    Player().stats.hp.Set(1);
    new Attack(50, 1000).Perform(null, monster, Player());
    h.Run("wait 2");
    Assert.Contains("text GameOverText: Your journey ends here.", h.Screen());
    // The death comment kept on the player's brain must mention the kill.
    Assert.Contains("killed", ((PlayerBrain)Player().brain).comment);
    // Leaving through GameOverUploadOff turns score upload off, and the Mortuary's UploadOff text
    // shows it.
    string mortuary = h.Run("click GameOverUploadOff", "wait 2", "screen");
    Assert.Contains("scene Mortuary", mortuary);
    Assert.Contains("text UploadOff: Score upload: off", mortuary);
  }
}
