/*
 * Chases the first visible hostile. Init picks it and paths to it. ProcessTurn refreshes the
 * target, lets the brain take the turn, repaths when needed and sets the step offset that
 * GetAction walks. OnPositionChanged advances along the path, and Searching later takes over path,
 * indexInPath and regeneratePaths.
 */
using System.Collections.Generic;
using UnityEngine;

public class Attacking : Dormant
{
	public Vec2d lastSeenPosition;
	public Vec2d[] path;
	public int indexInPath;
	public bool regeneratePaths;
	private Actor target;
	private Vector3 offset;
	private bool canMelee;
	private IAction brainAction;
	private List<Actor> visibleHostiles;

	public override void Init(Actor actor, IStateHandler prevState)
	{
		if (visibleHostiles == null) {
			visibleHostiles = new List<Actor>();
		}	
		actor.VisibleHostiles(visibleHostiles);

		// The visible-hostile list must be non-empty here; its first entry becomes the target.
		target = visibleHostiles[0];

		lastSeenPosition = new Vec2d(target.transform.position);
		path = PathFinder.FindPathOrGetClose(actor.game.level, actor, new Vec2d(actor.transform.position), lastSeenPosition);
		indexInPath = 0;
	}

	public override bool ProcessTurn(Actor actor, FSM fsm)
	{
		if (target != null && actor.CanSeeHostiles())
		{
			actor.VisibleHostiles(visibleHostiles);
			target = visibleHostiles[0];

			//Brain may want to perform some action in specifc moments
			if (actor.status.canSpecial) {
				brainAction = actor.brain.GetInFightAction(target);
				if (brainAction != null) {
					return false;
				}
			} else {
				brainAction = null;
			}


			Vec2d pos = new Vec2d(target.transform.position);
			Vec2d actorPos = new Vec2d(actor.transform.position);

			if (pos != lastSeenPosition || regeneratePaths)
			{
				regeneratePaths = false;
				lastSeenPosition = pos;
				path = PathFinder.FindPathOrGetClose(actor.game.level, actor, actorPos, lastSeenPosition);
				indexInPath = 0;
			}

			int distSqr = Vec2d.SquareDistance(actorPos, pos);

			if (indexInPath >= path.Length)
			{
				// With the path used up, it steps only onto an orthogonally adjacent target. A
				// target at (5,4) seen from (4,4) gives distSqr 1 and offset (1,0); a diagonal
				// target gives distSqr 2 and no move.
				if (distSqr == 1)
				{
					offset.x = (pos.x - actorPos.x);
					offset.y = (pos.y - actorPos.y);
				}
				else
				{
					offset = Vector3.zero;
				}
			}
			else
			{
				offset.x = path[indexInPath].x - actorPos.x;
				offset.y = path[indexInPath].y - actorPos.y;

				// The next node is the actor's own tile, so the path is stale and a repath is
				// requested for next turn.
				if (offset == Vector3.zero)
				{
					regeneratePaths = true;
					return false;
				}
			}

			// Decides whether GetAction walks the offset or stands still. Without movement it
			// holds only on the last node with melee allowed, and it is cleared next to the target
			// when melee is barred.
			canMelee = actor.status.canMove || (indexInPath == path.Length - 1 && actor.status.canMelee);

			if (!actor.status.canMelee && distSqr == 1) {
				canMelee = false;
			}

			return false;
		}
		fsm.MoveNext("targetLost");
		return true;
	}

	public override IAction GetAction(ActionPool actionPool)
	{
		if (brainAction == null) {
			return new WalkAction(canMelee ? offset : Vector3.zero);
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
}
