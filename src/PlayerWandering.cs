/*
 * Auto-explore for the player, heading for up-going stairs. ChooseDestination paths to each stairs
 * with positive direction and keeps the longest path, or sets nowhereToGo. ProcessTurn moves to
 * targetFound when a seen hostile has a traversable neighbour and gives the brain's wandering
 * action priority. It stands still while hp or sp is below maximum, and otherwise steps along the
 * path, choosing a new destination whenever the path is missing, finished or left.
 * OnRegeneratePaths flags a repath only for changes on the path.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerWandering : Dormant
{
	static string WANDERING_KEY = "player_wandering";
	static string PATH_KEY = "_path";
	static string INDEX_KEY = "_index";

	Vec2d[] path;
	Vector3 offset;
	IAction brainAction;
	bool nowhereToGo;
	bool canMove;
	int indexInPath;
	bool regeneratePaths;
	List<Actor> visibleHostiles;

	public override void Init(Actor actor, IStateHandler prevState)
	{
		// Set first, though ChooseDestination overwrites it on every branch.
		nowhereToGo = true;
		ChooseDestination(actor);
	}

	private void ChooseDestination(Actor actor)
	{
		List<Stairs> goingUpStairs = new List<Stairs>();

		foreach(Stairs st in actor.game.level.stairsList) {
			if (st.direction > 0) {
				goingUpStairs.Add(st);
			}
		}

		if (goingUpStairs.Count == 0) {
			path = null;
			nowhereToGo = true;
		} else {
			Vec2d actorStartingPos = new Vec2d(actor.transform.position);

			//FindPathOrGetClose can create longer paths if this boolean is set to true
			SquareGrid.treatIceAsWalls = true; 
			// Ice counts as walls only around these searches; the static flag is cleared after the
			// loop.
			path = PathFinder.FindPathOrGetClose(actor.game.level, actor, actorStartingPos, new Vec2d(goingUpStairs[0].transform.position), 100);

			for (int i = 1; i < goingUpStairs.Count; i++) {
				Vec2d[] newPath = PathFinder.FindPathOrGetClose(actor.game.level, actor, actorStartingPos, new Vec2d(goingUpStairs[i].transform.position), 100);

				// The longest stairs path wins, e.g. lengths 12 and 30 pick the 30-node path.
				if (newPath.Length > path.Length) {
					path = newPath;
				}
			}

			SquareGrid.treatIceAsWalls = false;

			if (path.Length == 0) {
				path = null;
				nowhereToGo = true;
			} else {
				indexInPath = 0;
				nowhereToGo = false;
			}
		}
	}
	
	public override bool ProcessTurn(Actor actor, FSM fsm)
	{
		canMove = actor.status.canMove;

		if (actor.CanSeeHostiles())
		{
			if (visibleHostiles == null) {
				visibleHostiles = new List<Actor>();
			}	
			actor.VisibleHostiles(visibleHostiles);

			Vector3 position = visibleHostiles[0].transform.position;
			// Collects the ring of tiles one step around the first seen hostile.
			int[,] adjacentTiles = FOV.SquareBorder((int)position.x, (int)position.y, 1);

			//check if all tiles adjacent to target are unavailable (boulders, pillars etc.)
			bool isSurrounded = true;
			for (int i = 0, len = adjacentTiles.GetLength(0); i < len; ++i) {
				// mapLayer is indexed with the entry's second column first.
				if (actor.game.level.mapLayer[adjacentTiles[i, 1], adjacentTiles[i, 0]].traversable) {
					isSurrounded = false;
					break;
				}
			}

			// A hostile with no traversable neighbour is ignored, and wandering continues.
			if (!isSurrounded) {
				fsm.MoveNext("targetFound");
				return true;
			}
		}

		brainAction = actor.brain.GetWanderingAction();
		Vec2d pos = new Vec2d(actor.transform.position);

		//Check if brain wants to do some special action from time to time
		if (brainAction != null) {
			return false;
		}

		//Check if actor needs to rest or medicate
		if (actor.stats.hp.currentValue < actor.stats.hp.maximumValue || actor.stats.sp.currentValue < actor.stats.sp.maximumValue) {
			// Stands still while hp or sp is below maximum, e.g. hp 9 of 10.
			offset = Vector3.zero;
		} else if (nowhereToGo) {
			ChooseDestination(actor);
			offset = Vector2.zero;
		} else {
			if (regeneratePaths) {
				regeneratePaths = false;

				if (path.Length == 0) {
					ChooseDestination(actor);
				} else {
					SquareGrid.treatIceAsWalls = true;
					// Repaths from the current tile to the same final node.
					path = PathFinder.FindPathOrGetClose(actor.game.level, actor, pos, path[path.Length - 1]);
					SquareGrid.treatIceAsWalls = false;

					indexInPath = 0;
				}
			}

			if (path == null) {
				ChooseDestination(actor);
				offset = Vector3.zero;
			} else {
				// The path is finished, so it picks a new destination. That can leave the path
				// null or empty, hence the checks below.
				if (indexInPath >= path.Length) {
					ChooseDestination(actor);
				}

				if (path == null) {
					ChooseDestination(actor);
					offset = Vector3.zero;
				} else if (path.Length == 0) {
					ChooseDestination(actor);
					offset = Vector3.zero;
				} else {
					// If the node before the current index is not the actor's tile, the actor has
					// left the path, so it starts over.
					if (indexInPath > 0 && path[indexInPath - 1] != pos) {
						ChooseDestination(actor);
						offset = Vector3.zero;
					} else {
						offset.x = path[indexInPath].x - pos.x;
						offset.y = path[indexInPath].y - pos.y;
					}
				}
			}
		}
		return false;
	}

	public override IAction GetAction(ActionPool actionPool)
	{
		if (brainAction == null) {
			if (canMove)
				return new WalkAction(offset);
			return RestAction.defaultRest;
		}
		return brainAction;
	}

	public override void OnRegeneratePaths(Actor actor, Vector3 pos)
	{
		if (nowhereToGo || path == null) {
			ChooseDestination(actor);

			return;
		}

		// An empty path always repaths; otherwise it repaths only when the changed tile lies on
		// the path.
		regeneratePaths = (path.Length == 0);

		Vec2d p = new Vec2d(pos);

		foreach (Vec2d vec in path) {
			if (vec == p) {
				regeneratePaths = true;
				break;
			}
		}
	}

	public override  void OnPositionChanged(Actor actor)
	{
		indexInPath++;
	}

	public override void SaveToDictionary(Dictionary<string, object> dictionary)
	{
		// Path and index are saved together, and only when a path exists.
		if (path != null) {
			float[,] savedPath = new float[path.Length, 2];
			int i = 0;
			foreach (Vec2d p in path) {
				savedPath[i,0] = p.x;
				savedPath[i++,1] = p.y;
			}
			dictionary.Add(WANDERING_KEY + PATH_KEY, savedPath);
			dictionary.Add(WANDERING_KEY + INDEX_KEY, indexInPath);
		}
	}

	public override void LoadFromDictionary(Dictionary<string, object> dictionary)
	{
		// Missing keys leave the current path and index untouched.
		if (dictionary.ContainsKey(WANDERING_KEY + PATH_KEY)) {
			float[,] savedPath = (float[,])dictionary[WANDERING_KEY + PATH_KEY];
			int length = savedPath.GetLength(0);
			path = new Vec2d[length];
			for (int i = 0; i < length; ++i)
				path[i] = new Vec2d((int)savedPath[i, 0], (int)savedPath[i, 1]);
			indexInPath = (int)dictionary[WANDERING_KEY + INDEX_KEY];
		}
	}
}
