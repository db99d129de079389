/*
 * Builds a passability snapshot of a rectangle of the level for one searching actor and serves it
 * to A* as a WeightedGraph. Fill sorts each cell into walls, blocking actors and harmful cells,
 * and records whether the search starts inside harm. InBounds, Passable and Neighbours then answer
 * from those sets, so Fill must run before any search. Every step costs 1, and moves are four-way.
 */
using System.Collections.Generic;
using UnityEngine;

public class SquareGrid : WeightedGraph {
    /// <summary>
    /// Four-way steps: +x, -y, -x, +y.
    /// </summary>
    public static readonly Vec2d[] DIRS = { new Vec2d(1, 0), new Vec2d(0, -1), new Vec2d(-1, 0), new Vec2d(0, 1) };
    public static readonly Vec2d[] DIRS_8 = { new Vec2d(1, 0), new Vec2d(1, -1), new Vec2d(0, -1), new Vec2d(-1, -1), new Vec2d(-1, 0), new Vec2d(-1, 1), new Vec2d(0, 1), new Vec2d(1, 1) };

	public HashSet<Vec2d> walls;
    public HashSet<Vec2d> actors;
    public HashSet<Vec2d> harmfulEffects;
    public static bool treatIceAsWalls = false;
    int minX, minY, maxX, maxY;
    bool alreadyInHarmfulArea;
    TileMetaInfo info;
    Actor actor;
    Vec2d v;

    EffectPile effectPile;
    Vec2d next;

    public SquareGrid() {
        walls = new HashSet<Vec2d>();
        actors = new HashSet<Vec2d>();
        harmfulEffects = new HashSet<Vec2d>();
    }

    public void Fill(Level level, Actor searchingParty, int x, int y, int width, int height) {
        walls.Clear();
        actors.Clear();
        harmfulEffects.Clear();

        // The window is clamped to the level, with max exclusive: x = 3 and width = 5 gives minX 0
        // and maxX 8, capped at level.width.
        minX = x - width < 0 ? 0 : x - width;
        minY = y - height < 0 ? 0 : y - height;
        maxX = x + width > level.width ? level.width : x + width;
        maxY = y + height > level.height ? level.height : y + height;

        v.x = x;
        v.y = y;
        // If the start is already harmful, Passable stops avoiding harmful cells.
        alreadyInHarmfulArea = level.IsHarmful(v);

        var team = -1;
        var canMelee = true;
        var traversesGreenStuff = false;
        var isPlayer = false;
        // With no searching party, team stays -1, so actors never block and green stuff counts as
        // a wall.
        if (searchingParty != null) {
            team = searchingParty.Team;
            canMelee = searchingParty.status.canMelee;
            traversesGreenStuff = searchingParty.traversability.greenStuff;
            isPlayer = searchingParty.brain.IsPlayer();
        }

        for (var i = minY; i < maxY; i++) {
            for (var j = minX; j < maxX; j++) {
                v.x = j;
                v.y = i;
                actor = level.ActorAt(v);
                info = level.mapLayer[i, j];

				if (info == null) {
					// A null tile enters no set, so it stays in bounds and Passable reports it
					// open.
					continue;
				}

				if (!(info.traversable)) {
                    if (info.greenStuff) {
                        if (!traversesGreenStuff) {
                            walls.Add(v);
                        }
                    } else if (!info.door) {
                        walls.Add(v); 
                    }
                } 
                if (actor != null && team > -1) {
                    var theirRelationToMe = Constants.FACTIONS_RELATIONS[team, actor.Team];
                    var myRelationToThem = Constants.FACTIONS_RELATIONS[actor.Team, team];
                    // An occupied cell blocks a non-player searcher when FACTIONS_RELATIONS[team,
                    // theirs] is FRIENDLY. It blocks a searcher that can't melee when neither
                    // relation is FRIENDLY. Any other occupant is left passable.
                    if ((!isPlayer && theirRelationToMe == (int)Disposition.FRIENDLY) 
                        || ((!canMelee && (theirRelationToMe != (int)Disposition.FRIENDLY)) && (myRelationToThem != (int)Disposition.FRIENDLY))) {
                        actors.Add(v);
                    }
                }
                if (level.IsHarmful(v)) {
                    harmfulEffects.Add(v);
                }
                // The static flag, when set, turns cells whose effect pile contains effect 17 into
                // walls for every grid.
                if (SquareGrid.treatIceAsWalls) {
                    effectPile = level.EffectsAt(v);
                    if (effectPile != null && effectPile.Contains(17)) {
                        walls.Add(v);
                    }
                }
            }
        }
    }

    public bool InBounds(Vec2d id) {
        return minX <= id.x && id.x < maxX && minY <= id.y && id.y < maxY;
    }

    public bool Passable(Vec2d id) {
        // Harmful cells block only when the start isn't harmful itself.
        return !walls.Contains(id) && !actors.Contains(id) && (alreadyInHarmfulArea || !harmfulEffects.Contains(id));
    }

    public bool PotentiallyPassable(Vec2d id) {
        // Looks only at walls, ignoring actors and harm.
        return !walls.Contains(id);
    }

    public int Cost(Vec2d a, Vec2d b) {
        return 1;
    }

	public void Neighbours(Vec2d id, List<Vec2d> neighbours) {
        // The caller's list is cleared and refilled on every call, so its contents are valid only
        // until the next call.
        neighbours.Clear();
		foreach (Vec2d dir in DIRS) {
            next.x = id.x + dir.x;
            next.y = id.y + dir.y;

            if (InBounds(next) && Passable(next)) {
                neighbours.Add(next);
            }
        }
	}
}
