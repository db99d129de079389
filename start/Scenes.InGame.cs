// InGameScene: the game, the world with its level generator and biomes, the indices, the cameras
// and the HUD (Scenes.InGame.Hud.cs).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Start {
  public static partial class Scenes {
    /// <summary>
    /// The scene is put together in dependency order: the effect and item indices come before the
    /// World fields that read from them, and the Game and minimap camera exist before Hud receives
    /// them at the end.
    /// </summary>
    static void InGame() {
      Basics();
      Camera.main.gameObject.AddComponent<FollowPlayer>();
      Camera minimapCamera = Make.Add<Camera>("Minimap Camera");

      Make.Add<InputRuler>("InputRuler");
      // Only the effect and item indices are kept as components, because several World fields
      // below are looked up in them; the decor and status-effect indices are created without
      // keeping a reference.
      EffectIndex effects = Prefabs.EffectIndex().GetComponent<EffectIndex>();
      Prefabs.DecorIndex();
      ItemIndex items = Prefabs.ItemIndex().GetComponent<ItemIndex>();
      Prefabs.StatusEffectIndex();

      GameObject worldObject = Make.Object("World");
      LevelGenerator generator = worldObject.AddComponent<LevelGenerator>();
      generator.stairsUp = StairsPrefab("StairsUp", -1, "stairs_up");
      generator.stairsDown = StairsPrefab("StairsDown", 1, "stairs_down");
      // Each biome gets its own floor, wall and door prefab, named by its index (the first is
      // Floor0, Wall0 and Door0), and sits as a child of the World object.
      for (int i = 0; i < 3; i++) {
        Biome biome = Make.Add<Biome>("Biome" + i, worldObject.transform);
        biome.floor = TilePrefab("Floor" + i, false);
        biome.wall = TilePrefab("Wall" + i, true);
        biome.door = DoorPrefab("Door" + i);
      }
      World world = worldObject.AddComponent<World>();
      world.exp = YokaiIndex.yokai[5].prefab;
      world.boss = YokaiIndex.yokai[YokaiIndex.ENMA_ID].prefab;
      world.poolChance = 0.3f;
      world.water = new[] { Prefabs.decor[1], Prefabs.decor[2] };
      world.minPoolWidth = 2;
      world.maxPoolWidth = 4;
      world.minPoolHeight = 2;
      world.maxPoolHeight = 3;
      world.poolHoleChance = 0.1f;
      world.tree = effects.effects[EffectIndex.KODAMA_TREE];
      world.minGrassCount = 3;
      world.grass = effects.effects[EffectIndex.KODAMA_GRASS];
      world.dirt = Prefabs.decor[0];
      world.spiderWeb = effects.effects[EffectIndex.SPIDERWEB];
      world.spiderWebSpawnChance = 0.1f;
      world.trapSpawnChance = 0.1f;
      world.maxFoodItemsPerFloor = 3;
      world.heartPowder = ItemWith<HeartPowder>(items);
      // Decor entries 0, 1 and 2 are already used as dirt and water above, so Skip(3) leaves them
      // out and Take(10) keeps entries 3 to 12; with fewer entries, Take returns only those that
      // exist.
      world.otherDecor = Prefabs.decor.Skip(3).Take(10).ToArray();
      world.scroll = ItemWith<Scroll>(items);
      world.scrollLevels = new[] { 3, 5, 7 };
      world.ice = effects.effects[17];
      world.iceChance = 0.1f;
      world.summonBlueprintName = "summon";
      // The same name, "summon", is used for both the summon blueprint and the one prohibited
      // name.
      world.prohibitedBlueprintNames = new List<string> { "summon" };
      // An empty array rather than null, so the field always holds an array.
      world.testedBlueprints = new string[0];

      Game game = Make.Add<Game>("Game");
      game.dungeonBgm = new AudioClip("dungeonBgm");
      game.lastLevelBgm = new AudioClip("lastLevelBgm");
      game.playerDeathSfx = new AudioClip("playerDeathSfx");
      GameOfLife life = Make.Add<GameOfLife>("GameOfLife");
      // GameOfLife.ProcessLevel is registered as a listener, so it runs each time the game raises
      // levelTickEvent.
      game.levelTickEvent.AddListener(life.ProcessLevel);

      Hud(game, minimapCamera);
    }

    /// <summary>
    /// Searches every ItemEntry under the item index, including inactive ones because of the true
    /// argument, and returns the prefab of the first entry whose prefab carries a T. Entries
    /// without a prefab are skipped. If nothing matches, it returns null, and that null is what
    /// World receives.
    /// </summary>
    static GameObject ItemWith<T>(ItemIndex items) where T : Component {
      foreach (ItemEntry entry in items.GetComponentsInChildren<ItemEntry>(true))
        if (entry.prefab != null && entry.prefab.GetComponent<T>() != null) return entry.prefab;
      return null;
    }

    /// A map tile: floors let walkers, sight and shots through; walls stop all three.
    static GameObject TilePrefab(string name, bool wall) {
      GameObject tile = EngineHost.NewPrefab(name);
      tile.AddComponent<SpriteRenderer>().sprite = Make.Art(name);
      TileMetaInfo info = tile.AddComponent<TileMetaInfo>();
      info.wall = wall;
      // The chained assignment gives all three flags the value !wall: a wall gets false for each,
      // and a floor gets true for each.
      info.traversable = info.transparent = info.canShootThrough = !wall;
      return tile;
    }

    /// <summary>
    /// The stairs are built with -1 for StairsUp and 1 for StairsDown. The destroyed sprite's art
    /// name is the prefab name with "Destroyed" appended, for example "StairsUpDestroyed".
    /// </summary>
    static GameObject StairsPrefab(string name, int direction, string key) {
      GameObject stairs = Thing(name, key);
      stairs.AddComponent<Stairs>().direction = direction;
      stairs.GetComponent<Stairs>().destroyedSprite = Make.Art(name + "Destroyed");
      stairs.AddComponent<UsableStairs>().verbKey = "verb_take_stairs";
      return stairs;
    }

    static GameObject DoorPrefab(string name) {
      GameObject door = Thing(name, "door");
      Door part = door.AddComponent<Door>();
      part.openedState = Make.Art(name + "Opened");
      part.closedState = Make.Art(name + "Closed");
      // The door starts out showing its closed sprite, on the SpriteRenderer that Thing added.
      door.GetComponent<SpriteRenderer>().sprite = part.closedState;
      door.AddComponent<UsableDoor>().verbKey = "verb_toggle_door";
      return door;
    }

    /// The parts stairs and doors share: a tile that shows in the interactions drawer.
    static GameObject Thing(string name, string key) {
      // The key builds both localization keys: for example, "door" gives "door_title" and
      // "door_description", and the stairs pass "stairs_up" or "stairs_down".
      GameObject go = EngineHost.NewPrefab(name);
      go.AddComponent<SpriteRenderer>().sprite = Make.Art(name);
      go.AddComponent<TileMetaInfo>();
      go.AddComponent<LocalizationListener>();
      Thing thing = go.AddComponent<Thing>();
      thing.titleKey = key + "_title";
      thing.descriptionKey = key + "_description";
      return go;
    }
  }
}
