/*
 * Moves in one fixed direction each turn. ProcessTurn decides whether the next tile can be
 * entered, and GetAction walks by that offset or by zero.
 */
using UnityEngine;

public class Fleeing : Dormant
{
	Vector3 direction;
	Vector3 offset;
	
	public Fleeing(Vector3 direction)
	{
		this.direction = direction;
	}
	
	public override bool ProcessTurn(Actor actor, FSM fsm)
	{
		Vector3 pos = actor.transform.position + direction;
		Door door = null;
		// A closed door ahead keeps the direction without checking movement or occupancy.
		if (actor.game.level.doorsByTile.TryGetValue(new Vec2d(pos), out door) && !door.isOpened)
		{
			offset = direction;
		}
		else
		{
			if (actor.status.canMove && actor.CanOccupy(pos) && (actor.status.canMelee || actor.game.level.ActorAt(pos) == null))
			{
				offset = direction;
			}
			else
			{
				offset = Vector3.zero;
			}
		}
		return false;
	}

	public override IAction GetAction(ActionPool actionPool)
	{
		return new WalkAction(offset);
	}
}
