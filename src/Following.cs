/*
 * Follows the actor found by the brain's masterIndex and switches to targetFound on sighting
 * hostiles. Each turn it repaths toward the master when needed and sets the next step offset,
 * which GetAction walks if the actor can move. The path and index persist through the save
 * dictionary.
 */
using System.Collections.Generic;
using UnityEngine;

public class Following : Dormant
{
	static string FOLLOWING_KEY = "following";
	static string PATH_KEY = "_path";
	static string INDEX_KEY = "_index";

	Vec2d[] path;
	int indexInPath;
	Vector3 offset;
	bool regeneratePaths;
	bool canMove;
	Actor master;
	
	public override void Init(Actor actor, IStateHandler prevState)
	{
		regeneratePaths = true;

		master = actor.game.level.GetActorByIndex(((MonsterBrain)actor.brain).masterIndex);
	}

	/// <summary>
	/// Sets the master directly instead of looking it up by index.
	/// </summary>
	public void Init(Actor master)
	{
		regeneratePaths = true;

		this.master = master;
	}
	
	public override bool ProcessTurn(Actor actor, FSM fsm)
	{
		if (actor.CanSeeHostiles())
		{
			fsm.MoveNext("targetFound");
			return true;
		}
		if (master == null) {
			// Retries the lookup each turn until the master exists.
			master = actor.game.level.GetActorByIndex(((MonsterBrain)actor.brain).masterIndex);
		}
		if (master != null) {
			// Repaths when there is no path or its end is 2 or more tiles from the master, e.g. an
			// end at (3,3) with the master now at (5,3).
			if (path == null || path.Length == 0 || Vec2d.Distance(path[path.Length - 1], new Vec2d(master.transform.position)) >= 2f) {
				regeneratePaths = true;
			}
		}
		if (regeneratePaths)
		{
			if (master == null) {
				path = null;
			} else {
				path = PathFinder.FindPathOrGetClose(actor.game.level, actor, new Vec2d(actor.transform.position), new Vec2d(master.transform.position));
			}
			indexInPath = 0;
			regeneratePaths = false;
		}
		// With no path, or the path used up, it stands still this turn.
		if (path == null || indexInPath == path.Length)
		{
			offset = Vector3.zero;
			return false;
		}
		canMove = actor.status.canMove;
		// Never steps onto the master's own tile.
		if (master == null || path[indexInPath] == new Vec2d(master.transform.position)) {
			offset = Vector3.zero;
		} else {
			offset.x = path[indexInPath].x - actor.transform.position.x;
			offset.y = path[indexInPath].y - actor.transform.position.y;
		}
		return false;
	}

	public override IAction GetAction(ActionPool actionPool)
	{
		if (canMove)
			return new WalkAction(offset);
		return RestAction.defaultRest;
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
		if (path != null)
		{
			// Stored as an n-by-2 float array holding x and y for each node.
			float[,] savedPath = new float[path.Length, 2];
			int i = 0;
			foreach (Vec2d p in path)
			{
				savedPath[i,0] = p.x;
				savedPath[i++,1] = p.y;
			}
			dictionary.Add(FOLLOWING_KEY + PATH_KEY, savedPath);
		}
		// The index is saved even when no path exists.
		dictionary.Add(FOLLOWING_KEY + INDEX_KEY, indexInPath);
	}

	public override void LoadFromDictionary(Dictionary<string, object> dictionary)
	{
		object obj;
		if (dictionary.TryGetValue(FOLLOWING_KEY + PATH_KEY, out obj))
		{
			float[,] savedPath = (float[,])dictionary[FOLLOWING_KEY + PATH_KEY];
			int length = savedPath.GetLength(0);
			path = new Vec2d[length];
			for (int i = 0; i < length; ++i)
				path[i] = new Vec2d((int)savedPath[i, 0], (int)savedPath[i, 1]);
			indexInPath = (int)dictionary[FOLLOWING_KEY + INDEX_KEY];
		} else {
			// Without a saved path the index is not read, and a repath happens next turn.
			regeneratePaths = true;
		}
	}
}
