/*
 * On entry, binds and runs the brain's ambush-begin action, if there is one, with the actor's
 * inFov cleared. After that it rests each turn until a hostile is seen, then moves to attacking.
 */
using UnityEngine;

public class Ambush : Dormant
{
	public override void Init(Actor actor, IStateHandler prevState)
	{
		IAction beginAmbush = ((MonsterBrain)actor.brain).GetBeginAmbushAction();

		if (beginAmbush != null) {
			beginAmbush.Bind(actor);
			actor.visibility.inFov = false;
			((AnimatedAction)beginAmbush).OnDelayedPerform();
		}
	}

	public override bool ProcessTurn(Actor actor, FSM fsm)
	{
		if (actor.CanSeeHostiles())
		{
			fsm.MoveNext("targetFound");
			return true;
		}
		return false;
	}

	public override IAction GetAction(ActionPool actionPool)
	{
		return RestAction.defaultRest;
	}
}
