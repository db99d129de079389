using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The tutorial run and the hunt's scrolls and summon room, through the start's builders and commands.
public class TutorialTests : DungeonTestBase {
  static Harness Enter(GameMode mode, int floor = 0) { return Harness.InDungeon(8, mode, floor); }

  static T[] All<T>() where T : Component {
    return EngineHost.GameObjects().Select(g => g.GetComponent<T>()).Where(c => c != null).ToArray();
  }

  static bool Lit(string statue) {
    return All<Effect>().Any(e => e.name.StartsWith(statue));
  }

  static string Log(Harness h) {
    return h.Screen().Split('\n').First(l => l.StartsWith("text LogText: "));
  }

  [Fact]
  public void TheTutorialIsPlayedFromCharacterCreationBackToIt() {
    Harness h = new Harness();
    string start = h.Run("click NewGame", "wait 1", "click Skip", "wait 25", "click Cell8", "wait 0.5", "click Select", "wait 1",
      "click Tutorial", "click GameModeOk", "wait 5", "screen");
    Assert.Contains("scene loaded InGameScene", start);
    Assert.Contains("Welcome!", start);
    Assert.DoesNotContain("button RightLeft", start);

    // The log lesson unlocks only the pad's right button.
    h.Run("click ToggleLog", "wait 1", "click ToggleLog", "wait 1");
    string walk = h.Screen();
    Assert.Contains("Now walk to your right.", walk);
    Assert.Contains("button RightLeft", walk);
    Assert.DoesNotContain("button UpLeft", walk);

    // Three steps right lie the items: pick them up, read one, drop one, close the inventory.
    h.Run("click RightLeft", "wait 0.5", "click RightLeft", "wait 0.5", "click RightLeft", "wait 0.5");
    Assert.Contains("Flick across an item", Log(h));
    h.Run("press Get", "wait 1", "press Get", "wait 1", "press Get", "wait 1", "press OpenInventory", "wait 1");
    Assert.Contains("Tap any item to read about it.", Log(h));
    h.Run("click InventoryLeft0", "wait 1", "click InfoCancelLeft", "wait 1", "press Drop", "wait 1", "press CloseInventory", "wait 1");
    Assert.Contains("And that's all there is to items!", h.Screen());

    // The menu has no save & quit here, only the way out of the tutorial.
    string menu = h.Run("click ShowMenu", "wait 0.5", "screen");
    Assert.DoesNotContain("button Quit", menu);
    string end = h.Run("click FinishTutorial", "wait 1", "screen");
    Assert.Contains("scene CharacterCreation", end);
    Assert.True(File.Exists(Path.Combine(h.dataDir, "stats.dat")));
    Assert.False(File.Exists(Path.Combine(h.dataDir, "game.dat")));
  }

  /// The way to the amulet walked by keys: a step into a door, a web or a monster is taken again.
  [Fact]
  public void PickingUpTheAmuletAtTheEndOfTheWayFinishesTheTutorial() {
    Harness h = Enter(new GameMode(GameMode.TUTORIAL, 0));
    Game().ProcessCommand("god 1");
    foreach (string leg in "U17 R3 U5 L8 U2 L2 U11 R29 D5 R2".Split(' '))
      for (int i = int.Parse(leg.Substring(1)); i > 0; i--) {
        Vector3 at = Player().transform.position;
        string key = "UD".Contains(leg[0]) ? "press MoveVertical " + (leg[0] == 'U' ? 1 : -1) : "press MoveHorizontal " + (leg[0] == 'R' ? 1 : -1);
        for (int tries = 0; tries < 100 && Player().transform.position == at; tries++) h.Run(key, "wait 0.7");
      }
    Assert.Contains("you found an amulet", Log(h));
    Assert.Contains("scene loaded CharacterCreation", h.Run("press Get", "wait 2"));
  }

  /// The open menu hides the touch icon of the lesson under way; closing it brings the icon back.
  [Fact]
  public void TheMenuHidesTheTutorialsTouchIconUntilItCloses() {
    Harness h = Enter(new GameMode(GameMode.TUTORIAL, 0));
    Assert.Contains("TouchIcon", h.Run("wait 2", "sprites TouchIcon"));
    Assert.DoesNotContain("TouchIcon", h.Run("click ShowMenu", "wait 0.5", "sprites TouchIcon"));
    Assert.Contains("TouchIcon", h.Run("click ShowMenu", "wait 0.5", "sprites TouchIcon"));
  }

  /// Walking up to the door before the item lesson skips the lesson and frees the whole pad.
  [Fact]
  public void ReachingTheDoorEarlySkipsTheItemLesson() {
    Harness h = Enter(new GameMode(GameMode.TUTORIAL, 0));
    Assert.DoesNotContain("button UpLeft", h.Screen());
    // Played by touch: the log lesson frees the right button, a step right reaches the door's tile.
    Vector3 start = Player().transform.position;
    h.Run("click ToggleLog", "wait 1", "click ToggleLog", "wait 1");
    Player().SetPosition(start + new Vector3(-1, 2), true);
    h.Run("click RightLeft", "wait 0.5");
    string screen = h.Screen();
    Assert.Contains("Simply walk into the door", screen);
    Assert.Contains("button UpLeft", screen);
    // Keys hide the pad's buttons; a click shows them again.
    Assert.DoesNotContain("UpLeft", h.Run("press MoveVertical 1", "wait 0.5", "sprites UpLeft"));
    Assert.Contains("button UpLeft", h.Run("click ToggleMap", "wait 0.2", "screen"));
  }

  [Fact]
  public void AHuntFloorHoldsAScrollTellingTheTargetsLore() {
    Harness h = Enter(new GameMode(GameMode.HUNT, 2));
    World world = GameObject.Find("World").GetComponent<World>();
    world.scrollLevels = new[] { 1, 4, 6 };
    Stairs down = Level().stairsList.First(s => s.direction > 0);
    Player().SetPosition(down.transform.position, true);
    h.Run("press Rest", "wait 1.5", "press Use", "wait 2");
    Assert.Equal(1, Game().currentLevelIndex);
    Scroll scroll = All<Scroll>().First(s => s.descriptionKey == YokaiIndex.yokai[2].lore1Key || s.descriptionKey == YokaiIndex.yokai[2].lore2Key);
    Assert.Equal(LocalizationManager.instance.GetLocalizedValue(scroll.descriptionKey), scroll.description);
  }

  /// The summon room's slots take one scroll each: the first lights the west statue, the second
  /// the east one, and only the third shakes the floor and brings the boss.
  [Fact]
  public void ScrollsOnTheSlotsLightTheStatuesInOrderAndOnlyTheThirdSummons() {
    Harness h = Enter(new GameMode(GameMode.HUNT, 2), 9);
    World world = GameObject.Find("World").GetComponent<World>();
    ScrollSlot[] slots = All<ScrollSlot>().OrderBy(s => s.transform.position.x).ToArray();
    Assert.Equal(3, slots.Length);
    for (int i = 0; i < 3; i++) {
      Player().SetPosition(slots[i].transform.position, true);
      Player().GetComponent<Inventory>().AddItem(ItemIndex.MakeItem(world.scroll, Player().transform.position));
      EventManager.TriggerEventNoArgs("inventory update");
      Assert.Contains("the scroll into the slot", h.Run("press Drop", "wait 1", "screen"));
      Assert.Equal(3 - i - 1, All<ScrollSlot>().Length);
      Assert.True(Lit("komaInuActivatedA"));
      Assert.Equal(i >= 1, Lit("komaInuActivatedN"));
      if (i < 2) Assert.DoesNotContain(Level().GetActors(), a => a.yokaiIndex == YokaiIndex.ENMA_ID);
    }
    h.Run("wait 3");
    Assert.Contains(Level().GetActors(), a => a.yokaiIndex == YokaiIndex.ENMA_ID);
  }
}
