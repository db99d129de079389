/*
 * Checks game logic outside the scenes: level generation from a seed, the log's placeholder
 * filling, verb forms and repeat counting, the Russian plural and case helpers, and saving and
 * reloading stats, settings and the roster. Floor builds a minimal biome with one floor and one
 * wall prefab, generates a level, checks that it is connected, and returns a text map so that
 * whole layouts can be compared. The save test points GAME_DATA_DIR at a new temp folder and calls
 * Harness.FreshStatics to act as a restart between saving and loading.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// Rules of the game's own missing parts that the jobs rest on: floors, the log's text, word forms, saves.
public class RulesTests {
  static string Floor(int seed) {
    // Resetting the host first means each call builds its biome and generator in a fresh host, so
    // two calls with one seed start alike.
    EngineHost.Reset();
    Biome biome = null;
    EngineHost.Build(() => {
      biome = new GameObject("biome").AddComponent<Biome>();
      biome.floor = EngineHost.NewPrefab("floor");
      biome.floor.AddComponent<SpriteRenderer>();
      TileMetaInfo floor = biome.floor.AddComponent<TileMetaInfo>();
      // Only the floor tile is walkable, see-through and shoot-through, while the wall sets only
      // its wall flag, so the traversable test below tells the two apart.
      floor.traversable = floor.transparent = floor.canShootThrough = true;
      biome.wall = EngineHost.NewPrefab("wall");
      biome.wall.AddComponent<SpriteRenderer>();
      biome.wall.AddComponent<TileMetaInfo>().wall = true;
    });
    LevelGenerator generator = new GameObject("World").AddComponent<LevelGenerator>();
    // Seeding Unity's global random right before MakeLevel is what makes a seed repeat its layout,
    // and any other random draw placed between these lines would shift it.
    UnityEngine.Random.InitState(seed);
    Level level = generator.MakeLevel(3, biome, new List<RoomBlueprint>(), new List<int>());
    // Each room needs at least one portal and a walkable centre, and the map is indexed [y, x],
    // not [x, y].
    foreach (TileCell room in level.rooms) {
      Assert.NotEmpty(room.portals);
      Assert.True(level.mapLayer[room.cell.centerY, room.cell.centerX].traversable);
    }
    // Every floor tile is reachable from the first room's centre.
    var seen = new HashSet<Vec2d>();
    var todo = new Queue<Vec2d>();
    // A breadth-first fill runs from the first room's centre over SquareGrid.DIRS; bounds, repeats
    // and walls are checked on dequeue, so a point may be queued often but is added to seen only
    // once.
    todo.Enqueue(new Vec2d(level.rooms[0].cell.centerX, level.rooms[0].cell.centerY));
    while (todo.Count > 0) {
      Vec2d p = todo.Dequeue();
      if (p.x < 0 || p.y < 0 || p.x >= level.width || p.y >= level.height || seen.Contains(p)) continue;
      TileMetaInfo tile = level.mapLayer[p.y, p.x];
      if (tile == null || !tile.traversable) continue;
      seen.Add(p);
      foreach (Vec2d d in SquareGrid.DIRS) todo.Enqueue(new Vec2d(p.x + d.x, p.y + d.y));
    }
    var text = new System.Text.StringBuilder();
    int floors = 0;
    for (int y = 0; y < level.height; y++) {
      for (int x = 0; x < level.width; x++) {
        TileMetaInfo tile = level.mapLayer[y, x];
        bool walk = tile != null && tile.traversable;
        if (walk) floors++;
        // Each cell becomes one character (a space for no tile, '.' for walkable, '#' for the
        // rest), with one row per line, so equal strings mean equal layouts.
        text.Append(tile == null ? ' ' : walk ? '.' : '#');
      }
      text.Append('\n');
    }
    // The walkable count equals the filled count only when every floor tile is reachable from the
    // first room.
    Assert.Equal(floors, seen.Count);
    return text.ToString();
  }

  [Fact]
  public void AFloorIsConnectedAndComesBackTheSameFromItsSeed() {
    string first = Floor(77);
    Assert.Equal(first, Floor(77));
    Assert.NotEqual(first, Floor(78));
  }

  static string Line(Log log, Dictionary<string, object> entry) {
    log.AddMessage(entry);
    // The last message is read, so when a repeat is merged into the previous entry that entry's
    // text is returned.
    return log.messages[log.messages.Count - 1].text;
  }

  [Fact]
  public void TheLogFillsWholePlaceholdersPicksVerbFormsAndCountsRepeats() {
    Log log = new Log();
    var hit = new Dictionary<string, object> {
      { "message", "_subject hit|hits _object for _damage _unitOfDamage" },
      { "_subject", "oni" }, { "_object", "you" }, { "_damage", "3" }, { "isPlayer", false } };
    // With isPlayer false the "hits" form after the bar is used and the subject is capitalised;
    // _unitOfDamage has no dictionary entry, so it is left as written.
    Assert.Equal("Oni hits you for 3 _unitOfDamage", Line(log, hit));
    hit["isPlayer"] = true;
    hit["_subject"] = "you";
    hit["_object"] = "the oni";
    Assert.Equal("You hit the oni for 3 _unitOfDamage", Line(log, hit));
    // This third call repeats the second message exactly, so no third entry appears, and the
    // second entry's count goes to 2.
    Line(log, hit);
    Assert.Equal(2, log.messages.Count);
    Assert.Equal(2, log.messages[1].count);
    // The subject is a stem and four endings split by bars; case_subject 2 chooses an ending to
    // join to "кицун" (all four are "э" here), and the result is capitalised.
    var russian = new Dictionary<string, object> { { "message", "_subject" }, { "_subject", "кицун|э|э|э|э" }, { "case_subject", 2 } };
    Assert.Equal("Кицунэ", Line(log, russian));
  }

  [Fact]
  public void RussianPluralsFollowTheLastDigits() {
    // The form follows the last digits: 21 ends in 1 outside the teens, giving the first; 3 gives
    // the second; 12 is in the teens, giving the third. A text with no bars comes back whole.
    Assert.Equal("очко", RussianHorror.GetPlural(21, "очко|очка|очков"));
    Assert.Equal("очка", RussianHorror.GetPlural(3, "очко|очка|очков"));
    Assert.Equal("очков", RussianHorror.GetPlural(12, "очко|очка|очков"));
    Assert.Equal("points", RussianHorror.GetPlural(3, "points"));
    // With no case given, the stem "он" takes "и", while case 2 takes "я".
    Assert.Equal("они", RussianHorror.GetCase("он|и|я"));
    Assert.Equal("оня", RussianHorror.GetCase("он|и|я", 2));
  }

  [Fact]
  public void StatsSettingsAndYokaiInfoLoadBackAfterARestart() {
    string dir = Path.Combine(Path.GetTempPath(), "game-rules-" + System.Guid.NewGuid().ToString("N"));
    // The save folder comes from GAME_DATA_DIR, and a GUID name keeps this test's files apart from
    // those of other runs.
    System.Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
    EngineHost.Reset();
    // Clearing statics before the first check means the missing roster is judged from the empty
    // folder, not from memory.
    Harness.FreshStatics();
    Assert.False(Persistence.IsYokaiInfoPresent());
    Stats stats = Persistence.LoadStats();
    stats.totalKills = 7;
    stats.AddEnding(new Stats.Ending(120, 8, "Kappa", 3, "killed", "2026/12/13", Stats.Ending.NORMAL));
    Persistence.SaveStats(stats);
    Persistence.dpad = 0;
    Persistence.language = LocalizationManager.RUSSIAN;
    Persistence.SaveSettings();
    Persistence.SaveYokaiInfo(new List<YokaiEntry.Snapshot>());

    // After this second clear, every value checked below must have been read back from the files
    // just saved.
    Harness.FreshStatics();
    Assert.Equal(0, Persistence.dpad);
    Assert.Equal(LocalizationManager.RUSSIAN, Persistence.language);
    Assert.True(Persistence.IsYokaiInfoPresent());
    Stats loaded = Persistence.LoadStats();
    Assert.Equal(7, loaded.totalKills);
    Assert.Equal("Kappa", loaded.endings[0].nickname);
    Assert.Equal(120, loaded.endings[0].score);
  }
}
