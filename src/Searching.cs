/*
 * Follows the target's last known path after losing sight of it. Init takes over the Attacking
 * state's path. ProcessTurn returns to attacking on sighting, repaths when flagged, and fires
 * targetForgotten once the path is missing or used up. A brain search action replaces walking, and
 * the path persists through the save dictionary.
 */
using System.Collections.Generic;
using UnityEngine;

public class Searching : Dormant
{
	static string SEARCHING_KEY = "searching";
	static string PATH_KEY = "_path";
	static string INDEX_KEY = "_index";

	Vec2d[] path;
	int indexInPath;
	Vector3 offset;
	IAction brainAction;
	bool regeneratePaths;
	bool canMove;
	
	public override void Init(Actor actor, IStateHandler prevState)
	{
		// prevState must be an Attacking; any other type makes the cast throw.
		Attacking attacking = (Attacking)prevState;
		path = attacking.path;
		indexInPath = attacking.indexInPath;
		regeneratePaths = attacking.regeneratePaths;
	}

	public void Init(Actor actor, Vector3 lastSeenPosition)
	{
		path = PathFinder.FindPathOrGetClose(actor.game.level, actor, new Vec2d(actor.transform.position), new Vec2d(lastSeenPosition));
	}
	
	public override bool ProcessTurn(Actor actor, FSM fsm)
	{
		if (actor.CanSeeHostiles())
		{
			fsm.MoveNext("targetFound");
			return true;
		}
		Vec2d pos = new Vec2d(actor.transform.position);
		if (regeneratePaths)
		{
			// With nothing to repath toward, the search ends.
			if (path == null || path.Length == 0) {
				fsm.MoveNext("targetForgotten");
				return true;
			}
			Vec2d destination = path[path.Length - 1];
			path = PathFinder.FindPathOrGetClose(actor.game.level, actor, pos, destination);
			indexInPath = 0;
			regeneratePaths = false;
		}
		// The search ends when the path is used up or the next node is the actor's own tile.
		if (path == null || indexInPath == path.Length || path[indexInPath] == pos)
		{
			fsm.MoveNext("targetForgotten");
			return true;
		}

		// Asked only while a search step remains; a non-null action replaces the walk.
		brainAction = actor.brain.GetInSearchAction();
		if (brainAction != null) {
			return false;
		}

		canMove = actor.status.canMove;
		offset.x = path[indexInPath].x - pos.x;
		offset.y = path[indexInPath].y - pos.y;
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
		regeneratePaths = true;
	}

	public override void OnPositionChanged(Actor actor)
	{
		indexInPath++;
	}

	public override void SaveToDictionary(Dictionary<string, object> dictionary)
	{
		// path must be non-null here.
		float[,] savedPath = new float[path.Length, 2];
		int i = 0;
		foreach (Vec2d p in path)
		{
			savedPath[i,0] = p.x;
			savedPath[i++,1] = p.y;
		}
		dictionary.Add(SEARCHING_KEY + PATH_KEY, savedPath);
		dictionary.Add(SEARCHING_KEY + INDEX_KEY, indexInPath);
	}

	public override void LoadFromDictionary(Dictionary<string, object> dictionary)
	{
		// Both keys must be present.
		float[,] savedPath = (float[,])dictionary[SEARCHING_KEY + PATH_KEY];
		int length = savedPath.GetLength(0);
		path = new Vec2d[length];
		for (int i = 0; i < length; ++i)
			path[i] = new Vec2d((int)savedPath[i, 0], (int)savedPath[i, 1]);
		indexInPath = (int)dictionary[SEARCHING_KEY + INDEX_KEY];
	}
}
