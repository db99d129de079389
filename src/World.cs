/*
 * Builds each dungeon floor. Awake loads room blueprints; MakeLevel seeds Unity's global Random
 * and chooses blueprints, then asks LevelGenerator for the layout. It then places stairs, pools,
 * dirt, decor, doors and blueprint contents, and on freshly generated floors also spider webs,
 * items, traps, monsters and the exp actor. The global Random state is saved and restored around
 * blueprint selection, so a stored seed rebuilds the same layout. usedBlueprints grows across
 * floors, and iceIndex, set in PlacePools, is read later by PlaceOtherDecor and FreeSpace, so
 * pools must be placed first.
 */
using System.Collections.Generic;
using UnityEngine;

public class World : MonoBehaviour {
	/// <summary>
	/// Set by MakeLevel and read by PlaceItems for the scroll levels and the level 0 heart powder
	/// check.
	/// </summary>
	public int currentLevelIndex;

	public GameObject exp;
	public GameObject boss;
	public GameObject prize;

	/// <summary>
	/// A room gets a pool when Random.value is at most this value.
	/// </summary>
	public float poolChance;
	public GameObject[] water;
	public int minPoolWidth;
	public int maxPoolWidth;
	public int minPoolHeight;
	public int maxPoolHeight;
	/// <summary>
	/// Chance that a tile in a pool's leftmost or rightmost column becomes a tree instead of water
	/// or ice.
	/// </summary>
	public float poolHoleChance;

	public GameObject tree;

	public int minGrassCount;
	public GameObject grass;
	public GameObject dirt;

	public GameObject spiderWeb;
	/// <summary>
	/// Probability of a web in a cell; the chance of spreading extra webs is one minus this value.
	/// </summary>
	public float spiderWebSpawnChance;

	public float trapSpawnChance;

	/// <summary>
	/// Caps randomly rolled food per floor, and is also the target that extra food is topped up to.
	/// </summary>
	public int maxFoodItemsPerFloor;

	/// <summary>
	/// On level 0 this item is forced into a room if random rolls did not produce it.
	/// </summary>
	public GameObject heartPowder;
	public GameObject[] otherDecor;

	public GameObject scroll;
	/// <summary>
	/// Level indexes at which hunt mode places a lore scroll; the position in this array decides
	/// which scroll.
	/// </summary>
	public int[] scrollLevels;

	public GameObject ice;
	/// <summary>
	/// A pool turns to ice when this is below Random.value, so 0.8 gives ice about 20% of the time.
	/// </summary>
	public float iceChance;

	[HideInInspector]
	public LevelGenerator levelGenerator;

	public Biome[] biomes;
	public List<string> prohibitedBlueprintNames;
	/// <summary>
	/// Index depth-1 is the last floor: it gets no down stairs outside endless mode, and in hunt
	/// mode it gets the summon blueprint.
	/// </summary>
	public int depth = 10;
	/// <summary>
	/// Stairs placed per direction; a floor holds at most twice this many.
	/// </summary>
	public int stairsPerLevel = 2;

	public string summonBlueprintName;

	/// <summary>
	/// When nonzero, replaces the seed of the first freshly generated floor of this World only.
	/// </summary>
	public int specifiedSeed;
	public int lastUsedSeed;

	/// <summary>
	/// When non-empty, these blueprints replace random selection, ignoring the prohibited, used and
	/// minLevel filters.
	/// </summary>
	public string[] testedBlueprints;

	[HideInInspector]
	public List<string> usedBlueprints;

	private bool first; // dev

	private List<RoomBlueprint> blueprints;
	/// <summary>
	/// Effect index of the ice prefab, stored by PlacePools so later steps can detect ice tiles.
	/// </summary>
	private int iceIndex;

	private void Awake() {
		levelGenerator = GetComponent<LevelGenerator>();
		biomes = GetComponentsInChildren<Biome>();

		first = true; // dev
        blueprints = new List<RoomBlueprint>();
		usedBlueprints = new List<string>();
        // Each asset under Resources/Blueprints must be a TextAsset, or the cast throws. List
        // order is the order UsedBlueprintsIndicies reports.
        var b = Resources.LoadAll("Blueprints");
        for (int i = 0; i < b.Length; i++)
        {
            var file = (TextAsset)b[i];
            blueprints.Add(RoomBlueprint.Load(file.text));
        }
	}

	/// <summary>
	/// Fixed seeds make the tutorial identical every time. Reseeding with 0 before dirt and decor
	/// keeps them independent of how many draws the pools took. No stairs, items or monsters are
	/// placed.
	/// </summary>
	public void MakeTutorialLevel(Game game, GameMode gameMode, int index, Level.Snapshot snapshot) {
		int biomeIndex = 0;
		Random.InitState(-2116713906);
		List<int> roomsWithBlueprints = new List<int>();
		Level level = levelGenerator.MakeLevel(index, biomes[biomeIndex], null, roomsWithBlueprints);
		PlacePools(level, level.rooms, true);
        List<TileCell> complexCells = ComplexCells(level);
		Random.InitState(0);
        PlaceDirt(level, complexCells);
        PlaceOtherDecor(level, complexCells);
        game.level = level;
		PlaceDoors(level, biomes[biomeIndex].door);
	}

	public void MakeLevel(Game game, GameMode gameMode, int index, Level.Snapshot snapshot) {
		currentLevelIndex = index;
		int biomeIndex = 0;
		// Indexes 0 to 2 use biome 0, 3 to 5 use biome 1, and 6 and above use biome 2.
		if (index > 2) {
			if (index > 5) {
				biomeIndex = 2;
			} else {
				biomeIndex = 1;
			}
		}

		// choose a seed for this playthrough; if we are loading from savegame, make sure to keep the same seed
        int seed = 0;
		bool newLevel = true;
		List<string> blueprintsNames = null;
		if (snapshot != null) {
			seed = snapshot.levelSeed;
			newLevel = false;
			blueprintsNames = snapshot.blueprintsNames;
		}
		// A missing snapshot or a saved seed of 0 both fall back to the tick count.
		seed = seed == 0 ? System.Environment.TickCount : seed;
		if (first && specifiedSeed != 0 && snapshot == null) { // dev
			first = false;
			seed = specifiedSeed;
		} // dev
		lastUsedSeed = seed; // dev
		Random.InitState(seed);
		// Saved so the layout starts from the seed state whatever number of draws blueprint
		// selection takes; loading draws none, a new floor draws some.
		Random.State state = Random.state;

		// choose the blueprints to be inserted into this level
		List<RoomBlueprint> roomBlueprints = new List<RoomBlueprint>();
		if (blueprintsNames == null) {
			blueprintsNames = new List<string>();
			List<RoomBlueprint> availableBlueprints = new List<RoomBlueprint>();
			foreach (RoomBlueprint roomBlueprint in blueprints) {
				// Candidates are blueprints not prohibited, not used on earlier floors, and
				// allowed at this depth.
				if (!prohibitedBlueprintNames.Contains(roomBlueprint.name) && !usedBlueprints.Contains(roomBlueprint.name) && roomBlueprint.minLevel <= index) {
					availableBlueprints.Add(roomBlueprint);
				}
			}

			if (testedBlueprints.Length > 0) {
				foreach (string bpname in testedBlueprints) {
					foreach (RoomBlueprint roomBlueprint in blueprints) {
						if (roomBlueprint.name.Equals(bpname)) {
							roomBlueprints.Add(roomBlueprint);
							blueprintsNames.Add(bpname);
							break;
						}
					}
				}
			} else {
				// Random.Range(1, 3) gives 1 or 2, capped by the candidate count, which may be 0.
				int blueprintCount = Mathf.Min(Random.Range(1, 3), availableBlueprints.Count);
				for (int i = 0; i < blueprintCount; i++) {
					RoomBlueprint roomBlueprint = availableBlueprints[Random.Range(0, availableBlueprints.Count)];
					// Removing the pick prevents the same blueprint appearing twice on one floor.
					availableBlueprints.Remove(roomBlueprint);
					roomBlueprints.Add(roomBlueprint);
					blueprintsNames.Add(roomBlueprint.name);
					usedBlueprints.Add(roomBlueprint.name);
				}

				// Added on top of random picks and not checked against the prohibited or used
				// lists.
				if (gameMode.mode == GameMode.HUNT && index == depth-1) {
					foreach (RoomBlueprint roomBlueprint in blueprints) {
						if (roomBlueprint.name.Equals(summonBlueprintName)) {
							roomBlueprints.Add(roomBlueprint);
							blueprintsNames.Add(roomBlueprint.name);
							usedBlueprints.Add(roomBlueprint.name);
							break;
						}
					}
				}
			}
		} else {
			// A saved floor resolves its stored names back to blueprints instead of choosing
			// again; names not found are dropped.
			foreach (string blueprintName in blueprintsNames) {
				foreach (RoomBlueprint roomBlueprint in blueprints) {
					if (blueprintName == roomBlueprint.name) {
						roomBlueprints.Add(roomBlueprint);
						break;
					}
				}
			}
		}

		Random.state = state;
		List<int> roomsWithBlueprints = new List<int>();
		// The generator fills roomsWithBlueprints with cell ids, paired by position with
		// roomBlueprints in the fill loop below.
		Level level = levelGenerator.MakeLevel(index, biomes[biomeIndex], roomBlueprints, roomsWithBlueprints);
		level.levelSeed = seed;
		level.blueprintsNames = blueprintsNames;

		// Holds indexes into level.rooms of rooms given stairs, with -1 marking a free slot; sized
		// for both directions.
		int[] roomsWithStairs = new int[stairsPerLevel*2];
		for (int i = 0; i < roomsWithStairs.Length; i++) {
			roomsWithStairs[i] = -1;
		}

		// up stairs
		int count = index == 0 ? 0 : stairsPerLevel;
		PlaceStairs(level, -1, index-1, levelGenerator.stairsUp, count, roomsWithStairs);

		// down stairs
		count = index == depth-1 ? 0 : stairsPerLevel;
		if (gameMode.mode == GameMode.ENDLESS) {
			count = stairsPerLevel;
		} else if (gameMode.mode == GameMode.TUTORIAL) {
			count = 0;
		}
		PlaceStairs(level, 1, index+1, levelGenerator.stairsDown, count, roomsWithStairs);

		// Pools go only in non-blueprint rooms without stairs, plus all hallways.
		PlacePools(level, StairlessCells(level, roomsWithStairs), newLevel);

		List<TileCell> complexCells = ComplexCells(level);
		PlaceDirt(level, complexCells);
		PlaceOtherDecor(level, complexCells);
		game.level = level;
		PlaceDoors(level, biomes[biomeIndex].door);

		// Every blueprint Fill starts from this same state, taken after doors are placed.
		state = Random.state;
		for (int i = 0; i < roomsWithBlueprints.Count; i++) {
			foreach (TileCell tileCell in level.rooms) {
				if (tileCell.cell.id == roomsWithBlueprints[i]) {
					Random.state = state;
					roomBlueprints[i].Fill(game, level, tileCell.cell, newLevel, index);
					break;
				}
			}
		}

		// Only a freshly generated floor gets webs, items, traps, monsters and the exp actor.
		if (newLevel) {
			PlaceSpiderWeb(level, complexCells);
			PlaceItems(level, gameMode);

			Cell startingCell = null;
			// On level 0 the first non-blueprint room is the start room; traps and monsters skip
			// it.
			if (index == 0) {
				foreach (TileCell tileCell in level.rooms) {
					if (!tileCell.cell.isBlueprint) {
						startingCell = tileCell.cell;
						break;
					}
				}
			}

			PlaceTraps(level, complexCells, startingCell);
			List<Vector3> examMonsters = PlaceMonsters(game, gameMode, level, index, startingCell);

			// Rooms are searched in order for a tile without a monster that is a portal or has a
			// path to one. Each room gets 10 attempts, and a monster hit uses one. If all fail,
			// the last tried tile, or zero, is used.
			Vector3 expPosition = Vector3.zero;
			foreach (TileCell tileCell in level.rooms) {
				if (tileCell.cell.isBlueprint) {
					continue;
				}
				bool found = false;
				int attempts = 0;
				while (!found) {
					if (++attempts > 10) {
						break;
					}
					Vec2d position = InRoomPosition(level, tileCell.cell);
					expPosition = position.ToVector3();
					if (examMonsters.Contains(expPosition)) {
						continue;
					}
					foreach (Vector3 portal in tileCell.portals) {
						if (expPosition == portal) {
							found = true;
							break;
						}

						Vec2d[] path = PathFinder.FindPath(level, null, position, new Vec2d(portal));
						// An empty path from FindPath is treated as unreachable.
						if (path.Length > 0) {
							found = true;
							break;
						}
					}
				}
				if (found) {
					break;
				}
			}
			PlaceExp(game, level, expPosition);
		}
	}

	/// <summary>
	/// Puts count stairs in distinct non-blueprint rooms, recording each room in roomsWithStairs.
	/// Each call places at most half the array, so a free slot always exists.
	/// </summary>
	private void PlaceStairs(Level level, int direction, int destination, GameObject prefab, int count, int[] roomsWithStairs) {
		int placedCount = 0;
		int failureCount = 0;
		int failureCountLimit = 101;
		while (placedCount < count) {
			// don't want to deal with potentially infinite loop,
			// so raise exception when we can't place enough stairs
			if (++failureCount >= failureCountLimit) {
				throw new System.InvalidOperationException("Failed to place stairs. Room count: "+level.rooms.Count);
			}
			int index = UnityEngine.Random.Range(0, level.rooms.Count);
			if (level.rooms[index].cell.isBlueprint) {
				continue;
			}
			int stairsLoc = 0;
			// Scans occupied slots up to the first -1; a room already listed sets index to -1 so
			// the loop retries.
			for (int i = 0; i < roomsWithStairs.Length; i++) {
				if (roomsWithStairs[i] == -1) {
					stairsLoc = i;
					break;
				}
				if (index == roomsWithStairs[i]) {
					index = -1;
				}
			}
			if (index < 0) {
				continue;
			}
			Cell roomCell = level.rooms[index].cell;
			GameObject stairsObj = Object.Instantiate(prefab, new Vector3(roomCell.centerX, roomCell.centerY, 0), Quaternion.identity);
			TileMetaInfo tileMetaInfo = stairsObj.GetComponent<TileMetaInfo>();
			tileMetaInfo.transform.SetParent(level.masterTransform);
			tileMetaInfo.cellId = roomCell.id;
			Stairs stairs = tileMetaInfo.GetComponent<Stairs>();
			stairs.tileMetaInfo = tileMetaInfo;
			stairs.direction = direction;
			stairs.destination = destination;
			// With count 2, down stairs link to 0 and 1. Up stairs to a level above 0 link to 2
			// and 3, and up stairs to level 0 link to 0 and 1. The subtracted 2 is a constant, not
			// count.
			stairs.destinationStairs = direction > 0? placedCount : placedCount+count-(destination==0?2:0);
			level.AddLift(stairs, new Vec2d(roomCell.centerX, roomCell.centerY));
			placedCount++;

			roomsWithStairs[stairsLoc] = index;
		}
	}

	private void PlaceDirt(Level level, List<TileCell> cells) {
        foreach (TileCell tileCell in cells)
        {
            // Roughly half of the cells get one dirt tile, skipped if decor or an effect is
            // already there.
            if (Random.value > 0.5f)
            {
                continue;
            }
            Vec2d position = InRoomPosition(level, tileCell.cell);
			Vector3 pos = position.ToVector3();
            if (level.decorByTile.ContainsKey(position) || level.EffectsAt(pos) != null) {
                continue;
            }
            level.AddDecor(DecorIndex.MakeDecor(dirt, pos));
        }
	}

	/// <summary>
	/// About a quarter of the cells get decor. Each slot tries up to 10 random tiles and rejects
	/// portals, tiles within 1 unit of stairs, ice and existing decor. The decor is kept only if
	/// every pair of the room's portals stays connected.
	/// </summary>
	private void PlaceOtherDecor(Level level, List<TileCell> cells) {
        foreach (TileCell tileCell in cells)
        {
            if (Random.value > 0.25f)
            {
                continue;
            }
			for (int i = 0; i < otherDecor.Length; i++) {
				int limit = 10;
				int tries = 0;
				while (tries < limit) {
					Vec2d position = InRoomPosition(level, tileCell.cell);
					Vector3 pos = position.ToVector3();
					bool onPortal = false;
					foreach (TileCell aCell in cells) {
						if (aCell.portals.Contains(pos)) {
							onPortal = true;
							break;
						}
					}
					foreach (TileCell aCell in level.hallways) {
						if (aCell.portals.Contains(pos)) {
							onPortal = true;
							break;
						}
					}
					if (onPortal) {
						tries++;
						continue;
					}
					bool stairsGiven = false;
					foreach (Stairs stairs in level.stairsList) {
						if (Vector3.Distance(stairs.transform.position, pos) <= 1) {
							stairsGiven = true;
							break;
						}
					}
					if (stairsGiven) {
						tries++;
						continue;
					}
					EffectPile effectPile = level.EffectsAt(pos);
					if (effectPile != null && effectPile.Contains(iceIndex)) {
						tries++;
						continue;
					}
					if (level.decorByTile.ContainsKey(position)) {
						tries++;
						continue;
					}
					// The prefab is drawn from the whole array, not otherDecor[i]; i only counts
					// slots.
					Decor decor = DecorIndex.MakeDecor(otherDecor[Random.Range(0, otherDecor.Length)], pos);
					if (Random.value > 0.5f) {
						// Mirrors the sprite half the time for variety.
						decor.transform.localScale = new Vector3(-1, 1, 1);
					}
					level.AddDecor(decor);

					bool canReach = true;
					// A static flag read by pathfinding; it must be reset below, or later searches
					// would also block on ice.
					SquareGrid.treatIceAsWalls = true;
					foreach (Vector3 portal in tileCell.portals) {
						foreach (Vector3 otherPortal in tileCell.portals) {
							if (portal == otherPortal) {
								continue;
							}
							// Pairs are checked in both directions, so a room with n portals runs
							// n*(n-1) searches per try.
							Vec2d[] path = PathFinder.FindPath(level, null, new Vec2d(portal), new Vec2d(otherPortal));
							if (path.Length == 0) {
								canReach = false;
								break;
							}
						}
						if (!canReach) {
							break;
						}
					}
					SquareGrid.treatIceAsWalls = false;
					if (canReach) {
						break;
					}

					// Decor that splits the room is removed and destroyed before the next try.
					level.RemoveDecor(decor);
					Object.Destroy(decor.gameObject);
					tries++;
				}
				// After each slot there is a 75% chance to stop, so extra decor per room falls off
				// quickly.
				if (Random.value > 0.25f) {
					break;
				}
			}
        }
	}

	private void PlaceSpiderWeb(Level level, List<TileCell> cells) {
        foreach (TileCell tileCell in cells)
        {
            if (Random.value >= spiderWebSpawnChance)
            {
                continue;
            }
            // Chooses one of the four corner tiles; right and top are exclusive bounds, hence the
            // minus 1.
            int x = Random.value > 0.5f ? tileCell.cell.left : tileCell.cell.right - 1;
            int y = Random.value > 0.5f ? tileCell.cell.bottom : tileCell.cell.top - 1;
			Vec2d position = new Vec2d(x, y);
			Vector3 pos = position.ToVector3();
            if (level.decorByTile.ContainsKey(position) || level.EffectsAt(pos) != null || level.stairsByTile.ContainsKey(position) || level.doorsByTile.ContainsKey(position)) {
                continue;
            }
            SpiderWeb spiderWeb = EffectIndex.MakeEffect(this.spiderWeb, pos).GetComponent<SpiderWeb>();
            // Random.Range(1, 4) gives 1 to 3; spread webs below get 2 to 4.
            spiderWeb.Init(Random.Range(1, 4), level);
            level.AddEffect(spiderWeb);

            if (spiderWebSpawnChance < Random.value)
            {
                // FindSpace returns tiles near the first web that have no decor, effect, stairs or
                // door. Webs are laid along them, with a 50% chance to stop after each.
                List<Vec2d> alignedPositions = PathFinder.FindSpace(level, position, (Vec2d location) => {
                    return !level.decorByTile.ContainsKey(location) && level.EffectsAt(location) == null && !level.stairsByTile.ContainsKey(location) && !level.doorsByTile.ContainsKey(location);
                });
				foreach (Vec2d alignedPosition in alignedPositions) {
					spiderWeb = EffectIndex.MakeEffect(this.spiderWeb, alignedPosition.ToVector3()).GetComponent<SpiderWeb>();
					spiderWeb.Init(Random.Range(2, 5), level);
					level.AddEffect(spiderWeb);
					if (Random.value > 0.5f) {
						break;
					}
				}
            }
        }
	}

	/// <summary>
	/// Each non-start cell rolls against trapSpawnChance for one bear trap on a random free tile.
	/// </summary>
	private void PlaceTraps(Level level, List<TileCell> cells, Cell startingCell) {
        foreach (TileCell tileCell in cells)
        {
			if (tileCell.cell == startingCell) {
				// do not start the player off with a trap
				continue;
			}
            if (Random.value >= trapSpawnChance)
            {
                continue;
            }
            Vec2d position = InRoomPosition(level, tileCell.cell);
			Vector3 pos = position.ToVector3();
            if (level.decorByTile.ContainsKey(position) || level.EffectsAt(position) != null || level.stairsByTile.ContainsKey(position) || level.doorsByTile.ContainsKey(position)) {
                continue;
            }
			Effect effect = EffectIndex.MakeEffect(EffectIndex.BEARTRAP, pos);
			effect.Init(null, level);
            level.AddEffect(effect);
        }
	}

    // Cells like hallways that are only 1x1 form their tiles all by themselves.
    private List<TileCell> ComplexCells(Level level) {
        var cells = new List<TileCell>();
        foreach (TileCell tileCell in level.rooms) {
            if (!tileCell.cell.isBlueprint) {
                cells.Add(tileCell);
            }
        }
        foreach (TileCell tileCell in level.hallways) {
            if (tileCell.cell.width > 1 || tileCell.cell.height > 1) {
                cells.Add(tileCell);
            }
        }
        return cells;
    }

	/// <summary>
	/// Non-blueprint rooms whose index is not in roomsWithStairs, followed by every hallway; -1
	/// entries match no room.
	/// </summary>
	private List<TileCell> StairlessCells(Level level, int[] roomsWithStairs) {
		var cells = new List<TileCell>();
		for (int i = 0; i < level.rooms.Count; i++) {
			if (level.rooms[i].cell.isBlueprint) {
				continue;
			}
			bool stairsGiven = false;
			for (int k = 0; k < roomsWithStairs.Length; k++) {
				if (i == roomsWithStairs[k]) {
					stairsGiven = true;
					break;
				}
			}
			if (!stairsGiven) {
				cells.Add(level.rooms[i]);
			}
		}
		cells.AddRange(level.hallways);
		return cells;
	}

	private void PlacePools(Level level, List<TileCell> cells, bool newLevel) {
		// Must run before PlaceOtherDecor and FreeSpace, which test tiles for ice with this index.
		iceIndex = EffectIndex.GetIndex(ice);
		foreach (TileCell tileCell in cells) {
			if (Random.value > poolChance) {
				continue;
			}

			Cell cell = tileCell.cell;
			// The cap of size minus 2 keeps at least one tile of border. For an 8-wide cell with
			// max 4, width ranges up to 4 and the left offset is 1 to 3, so column 7 stays free.
			int width = Mathf.Min(maxPoolWidth, cell.width-2);
			int height = Mathf.Min(maxPoolHeight, cell.height-2);
			if (width < minPoolWidth || height < minPoolHeight) {
				continue;
			}
			width = Random.Range(minPoolWidth, width+1);
			height = Random.Range(minPoolHeight, height+1);

			int left = cell.left + Random.Range(1, cell.width - width);
			int bottom = cell.bottom + Random.Range(1, cell.height - height);

            bool placeIce = iceChance < Random.value;

            for (int y = bottom; y < bottom+height; y++) {
				// Each row picks its own water variant.
				int variety = Random.Range(1, water.Length);
				for (int x = left; x < left+width; x++) {
					if (x == left || x == left+width-1) {
						if (Random.value < poolHoleChance) {
                            var t = (KodamaTree)EffectIndex.MakeEffect(tree, new Vector3(x, y, 0));
                            t.Init(null, level);
                            t.generated = true;
							level.AddEffect(t);
							continue;
						}
					}
                    if (placeIce) {
                        Ice iceEffect = (Ice)EffectIndex.MakeEffect(ice, new Vector3(x, y));
                        iceEffect.Init(null, level);
                        iceEffect.generated = true;
                        level.AddEffect(iceEffect);
                    }
                    else {
                        level.AddDecor(DecorIndex.MakeDecor(water[variety], new Vector3(x, y, 0)));
                    }
				}
			}

			// grass
			int area = width*height/2;
			List<Vector3> freeSpace = FreeSpace(level, tileCell.cell);
			int amount = Mathf.Min(freeSpace.Count, Random.Range(3, area));
			List<Vector3> positions = new List<Vector3>();
			// Terminates because amount never exceeds the count of distinct free tiles; repeats
			// are redrawn.
			while (amount > 0) {
				Vector3 position = freeSpace[Random.Range(0, freeSpace.Count)];
				if (positions.Contains(position)) {
					continue;
				}
		        positions.Add(position);
				KodamaGrass kodamaGrass = (KodamaGrass)EffectIndex.MakeEffect(grass, position);
				kodamaGrass.Init(null, new Dice(1, 1), level);
				kodamaGrass.generated = true;
				level.AddEffect(kodamaGrass);
				amount--;
			}
		}
	}

	/// <summary>
	/// Every tile in the cell bounds that is traversable, has no stairs and has no ice; mapLayer is
	/// indexed [y, x].
	/// </summary>
	private List<Vector3> FreeSpace(Level level, Cell cell) {
        var result = new List<Vector3>();
		for (int y = cell.bottom; y < cell.top; y++) {
			for (int x = cell.left; x < cell.right; x++) {
				Vec2d point = new Vec2d(x, y);
                Vector3 pos = point.ToVector3();
				if (!level.stairsByTile.ContainsKey(point) && level.mapLayer[y, x].traversable) {
                    EffectPile p = level.EffectsAt(pos);
                    if (p != null && p.Contains(iceIndex)) {
                        continue;
                    }
                    result.Add(pos);
				}
			}
		}
		return result;
	}

	private void PlaceItems(Level level, GameMode gameMode) {
		int foodPlacedCount = 0;

        int greatestItemCode = ItemIndex.GetItemCode(heartPowder);
        bool greatestItemPlaced = false;

		foreach (TileCell tileCell in level.rooms) {
			if (tileCell.cell.isBlueprint) {
				continue;
			}
			// Dead-end rooms with one portal start at 0.9, others at 0.2. Halving after each roll
			// gives 0.9, 0.45, 0.225, so dead ends hold more items.
			float threshold = tileCell.portals.Count == 1 ? 0.9f : 0.2f;
			while (Random.value <= threshold) {
				threshold = threshold/2;

				Vector3 position = InRoomPosition(level, tileCell.cell).ToVector3();
				// InRoomPosition returns zero when a room has no free tile, and zero is treated as
				// failure.
				if (position == Vector3.zero) {
					continue;
				}

				Item item = ItemIndex.ProcureRandomItem(position);

				if (item.GetComponent<Edible>() != null) {
					if (foodPlacedCount < maxFoodItemsPerFloor) {
						foodPlacedCount++;
					} else {
						// Food beyond the cap is destroyed and counts as no placement.
						Destroy(item.gameObject);
						continue;
					}
				}

				if (item.itemCategory == ItemIndex.AMULETS_CATEGORY) {
					// placedAmulets lives on the shared ItemIndex instance, so a repeated amulet
					// on any floor becomes the replacement item.
					if (ItemIndex.instance.placedAmulets.Contains(item.itemIndex)) {
						Destroy(item.gameObject);
						item = ItemIndex.MakeItem(ItemIndex.instance.amuletReplacement, position);
					} else {
						ItemIndex.instance.placedAmulets.Add(item.itemIndex);
					}
				}

				if (item.itemIndex == greatestItemCode) {
					greatestItemPlaced = true;
				}

				level.AddItem(item);
			}
		}

		if (gameMode.mode == GameMode.HUNT) {
			for (int i = 0; i < scrollLevels.Length; i++) {
				if (currentLevelIndex == scrollLevels[i]) {
					int scrollIndex = 0;
					// The first scroll level picks scroll 0 or 1, the third gives 2, and other
					// entries take the one the first level did not.
					if (i == 0) {
						scrollIndex = Random.Range(0, 2);
					} else if (i == 2) {
						scrollIndex = 2;
					} else {
						scrollIndex = 1-gameMode.placedScrolls[0];
					}
					gameMode.placedScrolls[i] = scrollIndex;
					Vector3 position = Vector3.zero;
					// The position kept is the one found for the last non-blueprint room in the
					// list.
					foreach (TileCell tileCell in level.rooms) {
						if (tileCell.cell.isBlueprint) {
							continue;
						}
						bool found = false;
						while (!found) {
							position = InRoomPosition(level, tileCell.cell).ToVector3();
							foreach (Vector3 portal in tileCell.portals) {
								if (position == portal) {
									found = true;
									break;
								}

								Vec2d[] path = PathFinder.FindPath(level, null, new Vec2d(position), new Vec2d(portal));
								if (path.Length > 0) {
									found = true;
									break;
								}
							}
						}
					}

					Scroll scrollItem = (Scroll)ItemIndex.MakeItem(scroll, position);
					// Stored one-based, while the lore key below uses the zero-based value.
					scrollItem.scrollIndex = scrollIndex + 1;

					string text = YokaiIndex.yokai[gameMode.yokaiIndex].lore1Key;
					if (scrollIndex == 1) {
						text = YokaiIndex.yokai[gameMode.yokaiIndex].lore2Key;
					} else if (scrollIndex == 2) {
						text = YokaiIndex.yokai[gameMode.yokaiIndex].lore3Key;
					}
					scrollItem.descriptionKey = text;
					scrollItem.UpdateText();
					level.AddItem(scrollItem);
					break;
				}
			}
		}

		// player cannot otherwise find powder
		if (currentLevelIndex == 0 && !greatestItemPlaced) {
			foreach (TileCell tileCell in level.rooms) {
				if (tileCell.cell.isBlueprint) {
					continue;
				}
				Vector3 position = InRoomPosition(level, tileCell.cell).ToVector3();
				if (position == Vector3.zero) {
					continue;
				}
				level.AddItem(ItemIndex.MakeItem(heartPowder, position));
				break;
			}
		}

		// Tops food up to the cap, one item per non-blueprint room in list order.
		if (foodPlacedCount < maxFoodItemsPerFloor) {
			foreach (TileCell tileCell in level.rooms) {
				if (!tileCell.cell.isBlueprint) {
					Vector3 position = InRoomPosition(level, tileCell.cell).ToVector3();
					if (position == Vector3.zero) {
						continue;
					}
					level.AddItem(ItemIndex.ProcureRandomItem(ItemIndex.FOOD_CATEGORY, 0f, position));
					foodPlacedCount++;
					if (foodPlacedCount == maxFoodItemsPerFloor) {
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Each column contributes only its lowest traversable tile without stairs, then a column is
	/// picked at random. For a 3-wide cell with a wall at the bottom of the first column, that
	/// column offers the tile above it.
	/// </summary>
	public Vec2d InRoomPosition(Level level, Cell cell) {
		List<Vec2d> positions = new List<Vec2d>();
		for (int x = cell.left; x < cell.right; x++) {
			for (int y = cell.bottom; y < cell.top; y++) {
				Vec2d point = new Vec2d(x, y);
				if (!level.stairsByTile.ContainsKey(point) && level.mapLayer[y, x].traversable) {
					positions.Add(point);
					break;
				}
			}
		}
		if (positions.Count == 0) {
			return Vec2d.zero;
		}
		return positions[UnityEngine.Random.Range(0, positions.Count)];
	}

	/// <summary>
	/// Spawn chance is 0.3 plus levelIndex/30, so 0.5 at level 6. The target is rooms/3 plus
	/// levelIndex/10: 9 rooms at level 12 give 4. The target is checked only after a full pass over
	/// the rooms, so a pass can exceed it.
	/// </summary>
	private List<Vector3> PlaceMonsters(Game game, GameMode gameMode, Level level, int levelIndex, Cell startingRoom) {
		List<TileCell> cells = level.rooms;
		var usedPositions = new List<Vector3>();
		float chance = 0.3f + (float)levelIndex/30;
		int monsterLevel = levelIndex;
		if (gameMode.easyModeOn) {
			// Easy mode lowers monster levels from this table, then uses levelIndex-5 past index
			// 9.
			var t = new int[]{0,1,1,2,2,2,3,3,3,4};
			if (levelIndex < t.Length) {
				monsterLevel = t[levelIndex];
			} else {
				monsterLevel = Mathf.Max(0, levelIndex-5);
			}
		}
		int monsterTier = levelIndex/2;
		int count = cells.Count/3 + levelIndex/10;
		int i = 0;
		while (i < count) {
			foreach (TileCell tileCell in cells) {
				if (tileCell.cell.isBlueprint || tileCell.cell == startingRoom) {
					continue;
				}
				if (Random.value <= chance) {
					int placeCount = 1;
					int groupLevel = monsterLevel;
					float threshold = Random.value;
					if (monsterLevel > 2 && threshold <= 0.1f) {
						// Groups of 3 or 2 weaker monsters use a lowered level for this group
						// only.
						groupLevel = Mathf.CeilToInt(monsterLevel/3f);
						placeCount = 3;
					} else if (monsterLevel > 1 && threshold <= 0.3f) {
						groupLevel = Mathf.CeilToInt(monsterLevel/2f);
						placeCount = 2;
					}
					for (int k = 0; k < placeCount; k++) {
						PlaceMonster(game, level, tileCell.cell, usedPositions, monsterTier, groupLevel);
						// Counts attempts, not successful spawns.
						i++;
					}
				}
			}
		}
		return usedPositions;
	}

	/// <summary>
	/// Up to 25 random tiles are tried for one not already used. The chosen tile is recorded in
	/// usedPositions, which also keeps the exp actor off it.
	/// </summary>
	private bool PlaceMonster(Game game, Level level, Cell roomCell, List<Vector3> usedPositions, int monsterTier, int monsterLevel) {
		for (int i = 0; i < 25; i++) {
			Vec2d position = InRoomPosition(level, roomCell);
			Vector3 destination = position.ToVector3();
			if (!usedPositions.Contains(destination)) {
				usedPositions.Add(destination);
				Actor actor = YokaiIndex.RandomYokai(monsterTier, exp);
				actor.characterProgression.SetLevel(monsterLevel);
				actor.InitOnLevel(game, level, destination);
				return true;
			}
		}
		return false;
	}

	public Actor PlaceMonsterDebug(Game game, Level level, int yokaiIndex, Vector3 position) {
		Actor monster = YokaiIndex.MakeYokai(yokaiIndex);
		monster.InitOnLevel(game, level, position);
		return monster;
	}

	private void PlaceExp(Game game, Level level, Vector3 position) {
		// Created at the origin and then initialised on the level at the given position.
		Actor actor = YokaiIndex.MakeYokai(exp, Vector3.zero);
		actor.InitOnLevel(game, level, position);
	}

	/// <summary>
	/// Walks the ring one tile outside each room. A non-wall tile between two walls along the ring
	/// is a one-tile opening and may get a door. The neighbour checks read one tile beyond the
	/// ring, so rooms must sit at least two tiles inside the map.
	/// </summary>
	private void PlaceDoors(Level level, GameObject doorPrefab) {
		foreach (TileCell tileCell in level.rooms) {
			int left = tileCell.cell.left-1;
			int right = tileCell.cell.right;
			int top = tileCell.cell.top;
			int bottom = tileCell.cell.bottom-1;
			for (int x = left; x <= right; x++) {
				if (!level.mapLayer[bottom, x].wall && level.mapLayer[bottom, x-1].wall && level.mapLayer[bottom, x+1].wall) {
					PlaceDoor(level, doorPrefab, new Vector3(x, bottom, 0));
				}
				if (!level.mapLayer[top, x].wall && level.mapLayer[top, x-1].wall && level.mapLayer[top, x+1].wall) {
					PlaceDoor(level, doorPrefab, new Vector3(x, top, 0));
				}
			}
			for (int y = bottom; y <= top; y++) {
				if (!level.mapLayer[y, left].wall && level.mapLayer[y-1, left].wall && level.mapLayer[y+1, left].wall) {
					PlaceDoor(level, doorPrefab, new Vector3(left, y, 0));
				}
				if (!level.mapLayer[y, right].wall && level.mapLayer[y-1, right].wall && level.mapLayer[y+1, right].wall) {
					PlaceDoor(level, doorPrefab, new Vector3(right, y, 0));
				}
			}
		}
	}

	private void PlaceDoor(Level level, GameObject doorPrefab, Vector3 position) {
		Vec2d key = new Vec2d(position);
		if (level.doorsByTile.ContainsKey(key)) {
			return;
		}
		// Each opening gets a door half the time; existing doors are never duplicated.
		if (Random.value >= 0.5f) {
 			return;
		}
		GameObject doorObj = Object.Instantiate(doorPrefab, position, Quaternion.identity);
		TileMetaInfo tileMetaInfo = doorObj.GetComponent<TileMetaInfo>();
		Door door = tileMetaInfo.GetComponent<Door>();
		door.tileMetaInfo = tileMetaInfo;
		level.AddDoor(door, key);
	}

	/// <summary>
	/// Loops until it draws a non-blueprint room, so at least one must exist.
	/// </summary>
	private Cell RandomNonBlueprintRoom(Level level) {
		Cell randRoom = RandomRoom(level);
		while (randRoom.isBlueprint) {
			randRoom = RandomRoom(level);
		}
		return randRoom;
	}

	private Cell RandomRoom(Level level) {
		return level.rooms[Random.Range(0, level.rooms.Count)].cell;
    }

	/// <summary>
	/// Loops until a tile is found that is not in usedPositions and has no stairs, then records it.
	/// </summary>
	private Vector3 RandomUnoccupiedPositionInCell(Level level, Cell roomCell, List<Vector3> usedPositions) {
		while (true) {
			Vector3 position = InRoomPosition(level, roomCell).ToVector3();
			if (!usedPositions.Contains(position) && !level.stairsByTile.ContainsKey(new Vec2d(position))) {
				usedPositions.Add(position);
				return position;
			}
		}
	}

	/// <summary>
	/// For each used name, appends a space and its position in the load order; entries 3 and 0 give
	/// " 3 0". Unknown names are skipped.
	/// </summary>
	public string UsedBlueprintsIndicies() {
		string indicies = string.Empty;
		foreach (string index in usedBlueprints) {
			int pIndex = 0;
			foreach (RoomBlueprint roomBlueprint in blueprints) {
				if (index == roomBlueprint.name) {
					indicies = indicies + " " + pIndex.ToString();
					break;
				}
				pIndex++;
			}
		}
		return indicies;
	}
}
