/*
 * Runs one generation of a Conway-style life rule over the vegetation effects of a level. The
 * first pass of ProcessLevel walks every effect pile holding vegetation. For each one it counts,
 * in greenMap, how many vegetation piles touch each of the eight surrounding tiles, records
 * eligible empty neighbours as spawn locations with the grass or shrub effect that seeds them, and
 * marks that effect mortal unless a green-fingered actor stands beside it. The second pass removes
 * mortal cells whose count falls outside the survival range and spawns copies of a recorded parent
 * where the count equals reproduction. Every working collection is a field created in Start and
 * cleared at the top of each call.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameOfLife : MonoBehaviour
{
    // Constants
    private const int GRASS_INDEX = 6;
	private const int SHRUBS_INDEX = 7;
	private const int ICE_INDEX = 17;

    // Game rules
    public int underpopulation = 1;
    public int overpopulation = 4;
    public int reproduction = 3;

	/// <summary>
	/// Tile to number of vegetation piles among its eight neighbours; a tile with no vegetation
	/// next to it has no entry at all.
	/// </summary>
	private Dictionary<Vec2d, int> greenMap;
	private List<Vec2d> spawnLocations;
	private Vec2d neighbour;
	private List<Vec2d> neighbours;
    private Vec2d position;
    /// <summary>
    /// For each spawn location, the grass or shrub effects recorded as possible parents of a new
    /// cell there.
    /// </summary>
    private Dictionary<Vec2d, List<Effect>> parentEffects;
    /// <summary>
    /// Effects that face the population check in the second pass.
    /// </summary>
    private List<Effect> mortalCells = new List<Effect>();
    private Actor actorAtTheSpot;
    /// <summary>
    /// Scratch position for level lookups and effect creation; only x and y are ever set, so z
    /// stays 0 from Start.
    /// </summary>
    private Vector3 temp;

	public void Start()
    {
        greenMap = new Dictionary<Vec2d, int>();
        neighbours = new List<Vec2d>();
        spawnLocations = new List<Vec2d>();
        parentEffects = new Dictionary<Vec2d, List<Effect>>();
        mortalCells = new List<Effect>();
        temp = Vector3.zero;
	}

    public void ProcessLevel(Level level)
    {
        // Clearing state from the previous generation keeps counts and lists from accumulating
        // across calls.
        greenMap.Clear();
        spawnLocations.Clear();
        parentEffects.Clear();
        mortalCells.Clear();

        // First pass: build up the spawn map
        foreach (EffectPile p in level.GetEffects())
        {
            if (p.ContainsType(EffectType.VEGETATION))
            {
                position = new Vec2d(p.x, p.y);
                // Holds this pile's eight surrounding tiles for the effect loop below.
                neighbours.Clear();
                foreach (Vec2d dir in SquareGrid.DIRS_8)
                {
                    neighbour.x = position.x + dir.x;
                    neighbour.y = position.y + dir.y;
                    neighbours.Add(neighbour);
                    // Each vegetation pile adds one to every tile around it. A tile flanked by
                    // three piles ends with a count of 3, which with the default reproduction of 3
                    // makes it sprout if it is a spawn location.
                    if (greenMap.ContainsKey(neighbour))
                    {
                        greenMap[neighbour] += 1;
                    }
                    else
                    {
                        greenMap.Add(neighbour, 1);
                    }
                }
                temp.x = position.x;
                temp.y = position.y;
                actorAtTheSpot = level.ActorAt(position);

                foreach (var effect in p.GetEffects())
                {
                    // Only grass and shrub effects that have a creator take part. An effect on a
                    // tile held by a green-fingered actor is left out entirely: it neither seeds
                    // neighbours nor is marked mortal.
                    if (effect.creator != null && (effect.index == GRASS_INDEX || effect.index == SHRUBS_INDEX) && (actorAtTheSpot == null || !actorAtTheSpot.status.isGreenFingered))
                    {
                        bool floweringNeighbours = false;
                        foreach (Vec2d p2 in neighbours)
                        {
                            temp.x = p2.x;
                            temp.y = p2.y;
                            // The neighbouring tile's pile, or null when that tile holds no
                            // effects.
                            EffectPile iceCheck = level.EffectsAt(temp); // if this spot isn't already a spawn location
                            if (!spawnLocations.Contains(p2))
                            {
                                // A spawn tile must hold no vegetation and no ice; a tile with no
                                // pile at all qualifies.
                                if (iceCheck == null || (!iceCheck.ContainsType(EffectType.VEGETATION) && !iceCheck.Contains(ICE_INDEX)))
                                {
                                    // Stair tiles and non-traversable cells are excluded; mapLayer
                                    // is indexed by row y first, then column x.
                                    if (!level.stairsByTile.ContainsKey(p2) && level.mapLayer[p2.y, p2.x].traversable)
                                    {
                                        spawnLocations.Add(p2);
                                        if (parentEffects.ContainsKey(p2))
                                        {
                                            parentEffects[p2].Add(effect);
                                        }
                                        else
                                        {
                                            parentEffects.Add(p2, new List<Effect>() { effect });
                                        }
                                    }
                                }
                            }
                            // If this isn't a floweringly happy spotty, then maybe our cell is going to die?
                            if (!floweringNeighbours)
                            {
                                // A single green-fingered actor on any neighbouring tile spares
                                // this effect; once the flag is set, the remaining neighbours skip
                                // the actor lookup.
                                Actor actor = level.ActorAt(p2);
                                if (actor != null && actor.status.isGreenFingered)
                                {
                                    floweringNeighbours = true;
                                }
                            }
                        }
                        if (!floweringNeighbours)
                        {
                            mortalCells.Add(effect);
                        }
                    }
                }
            }
        }

        // Second pass: spawn and die cells as needed
        foreach (Effect d in mortalCells)
        {
            int greenCount = 0;
            // Casting truncates the world position to the integer tile coordinates used as
            // greenMap keys.
            neighbour.x = (int)d.transform.position.x;
            neighbour.y = (int)d.transform.position.y;
            // A missing entry means no vegetation pile touches this tile, which is a count of
            // zero, so the else branch removes the cell unconditionally.
            if (greenMap.TryGetValue(neighbour, out greenCount))
            {
                if (greenCount <= underpopulation || greenCount >= overpopulation)
                {
                    // The effect is taken out of the level's records before its GameObject is
                    // destroyed.
                    level.RemoveEffect(d);
                    Destroy(d.gameObject);
                }
            }
            else
            {
                level.RemoveEffect(d);
                Destroy(d.gameObject);
            }
        }
        foreach (Vec2d p in spawnLocations)
        {
            // Every spawn location came from some pile's neighbour list, so it always has a
            // greenMap entry and this indexer finds one.
            if (greenMap[p] == reproduction)
            {
                Effect parent = parentEffects[p][Random.Range(0, parentEffects[p].Count)];
                temp.x = p.x;
                temp.y = p.y;
                Effect newEffect;
                // The new cell copies the parent's type and creator, and takes the parent's
                // healing for grass or damage for shrubs. Any parent that is not grass is handled
                // as a shrub.
                if (parent.index == GRASS_INDEX)
                {
                    newEffect = EffectIndex.MakeEffect(GRASS_INDEX, temp);
                    ((KodamaGrass)newEffect).Init(parent.creator, ((KodamaGrass)parent).healing, level);
                }
                else
                {
                    newEffect = EffectIndex.MakeEffect(SHRUBS_INDEX, temp);
                    ((KodamaShrub)newEffect).Init(parent.creator, ((KodamaShrub)parent).damage, level);
                }
                // Spawn locations and mortal cells were fixed in the first pass, so a cell added
                // here is not examined again in this generation.
                level.AddEffect(newEffect);
            }
        }
    }
}
