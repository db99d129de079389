/*
 * An FSM state that walks an actor along a path toward a random reachable destination. It leaves
 * for "targetFound" when hostiles are seen and for "fellAsleep" when the path ends and it decides
 * to stop. ProcessTurn makes these transitions and computes the next one-tile offset, which
 * GetAction turns into a walk unless the brain supplied its own wandering action.
 * OnPositionChanged advances the path index, OnRegeneratePaths marks the path for replanning, and
 * the path and index are saved and loaded.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Wandering : Dormant
{
	private static string WANDERING_KEY = "wandering";
	private static string PATH_KEY = "_path";
	private static string INDEX_KEY = "_index";

	private Vec2d[] path;
	private Vector3 offset;

	private IAction brainAction;

	private bool nowhereToGo;
	private bool canMove;

	private int indexInPath;
	private bool regeneratePaths;

	public override void Init(Actor actor, IStateHandler prevState)
	{
		// Set before choosing, so a failed search leaves the actor with nowhere to go.
		nowhereToGo = true;

		ChooseDestination(actor);
	}

	private void ChooseDestination(Actor actor)
	{
		Vec2d position = new Vec2d(actor.transform.position);
		List<Vec2d> legitDestinations = PathFinder.FindLegitDestinations(actor.game.level, actor, position);


		if (legitDestinations.Count > 0)
		{
			// The destination is drawn from the upper half of the list; with 10 entries, Range(5,
			// 10) excludes 10 and so yields an index from 5 to 9.
			int min = legitDestinations.Count / 2;
			Vec2d destination = legitDestinations[UnityEngine.Random.Range(min, legitDestinations.Count)];
			path = PathFinder.FindPath(actor.game.level, actor, position, destination);
			indexInPath = 0;
			nowhereToGo = false;
		}
		else 
			nowhereToGo = true;
	}

	public override bool ProcessTurn(Actor actor, FSM fsm)
	{
		// Cached for GetAction, which runs after this method.
		canMove = actor.status.canMove;

		if (actor.CanSeeHostiles())
		{
			fsm.MoveNext("targetFound");

			return true;
		}

		brainAction = actor.brain.GetWanderingAction();

		// A brain action takes over the turn; GetAction returns it instead of walking.
		if (brainAction != null)
			return false;
		

		Vec2d position = new Vec2d(actor.transform.position);

		// Flagged by OnRegeneratePaths: an empty path picks a new destination, while a non-empty
		// one is replanned to the same final tile starting from the current position.
		if (regeneratePaths) 
		{
			regeneratePaths = false;

			if (path.Length == 0)
				ChooseDestination(actor);
			else
			{
				path = PathFinder.FindPath(actor.game.level, actor, position, path[path.Length - 1]);

				indexInPath = 0;
			}
		}


		// With no path yet, for example after a load without a saved path, a destination is chosen
		// and the actor stands still this turn.
		if (path == null)
		{
			ChooseDestination(actor);
			offset = Vector3.zero;

			return false;
		}


		// At the end of the path, the actor sleeps on a 10% chance or when it has nowhere to go;
		// otherwise it picks a new destination and sleeps only if none exists.
		if (indexInPath >= path.Length)
		{
			if (nowhereToGo || UnityEngine.Random.value < 0.1f)
			{
				fsm.MoveNext("fellAsleep");

				return true;
			}
			else
			{
				ChooseDestination(actor);

				if (nowhereToGo)
				{
					fsm.MoveNext("fellAsleep");

					return true;
				}
			}
		}

		if (path.Length == 0)
		{
			ChooseDestination(actor);
			offset = Vector3.zero;
		}
		else if (indexInPath > 0 && path[indexInPath - 1] != position)
		{
			ChooseDestination(actor);
			offset = Vector3.zero;
		}
		else
		{
			// The offset is the step to the next path tile; for example, position (2,3) and next
			// tile (3,3) give (1,0).
			offset.x = path[indexInPath].x - position.x;
			offset.y = path[indexInPath].y - position.y;
		}

		return false;
	}

	public override IAction GetAction(ActionPool actionPool)
	{
		if (brainAction == null)
		{
			if (canMove)
				return new WalkAction(offset);
			else
				return RestAction.defaultRest;
		}
		else
			return brainAction;
	}

	public override void OnRegeneratePaths(Actor actor, Vector3 pos)
	{
		if (nowhereToGo || path == null)
			return;

		// Replanning is needed when the path is empty or when the given position lies anywhere on
		// it.
		regeneratePaths = path.Length == 0;

		Vec2d myPos = new Vec2d(pos);

		foreach(Vec2d vec in path)
			if (vec == myPos)
			{
				regeneratePaths = true;

				break;
			}
	}

	public override void OnPositionChanged(Actor actor)
	{
		// Called on every move; ProcessTurn relies on this index to find the previous and next
		// tiles.
		++indexInPath;
	}

	public override void SaveToDictionary(Dictionary<string, object> dictionary)
	{
		if (path == null)
			return;

		// The path is stored as an n-by-2 float array of x and y values, which LoadFromDictionary
		// casts back to int.
		float[,] pathSave = new float[path.Length, 2];

		int i = 0;

		foreach (Vec2d vec in path)
		{
			pathSave[i, 0] = vec.x;
			pathSave[i++, 1] = vec.y;
		}

		dictionary.Add(WANDERING_KEY + PATH_KEY, pathSave);
		dictionary.Add(WANDERING_KEY + INDEX_KEY, indexInPath);
	}

	public override void LoadFromDictionary(Dictionary<string, object> dictionary)
	{
		// If no path key exists, path stays null and ProcessTurn chooses a fresh destination.
		if (!dictionary.ContainsKey(WANDERING_KEY + PATH_KEY))
			return;

		float[,] pathSave = (float[,]) dictionary[WANDERING_KEY + PATH_KEY];

		int length = pathSave.GetLength(0);

		path = new Vec2d[length];

		for (int i = 0; i < length; ++i)
			path[i] = new Vec2d((int)pathSave[i, 0], (int)pathSave[i, 1]);

		indexInPath = (int) dictionary[WANDERING_KEY + INDEX_KEY];
	}
}
