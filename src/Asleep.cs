/*
 * Never wakes: ProcessTurn always returns false without a transition.
 */
using UnityEngine;

public class Asleep : Dormant
{
	public override bool ProcessTurn(Actor actor, FSM fsm)
	{
		return false;
	}
}
