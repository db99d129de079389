/*
 * Player auto-rest: GetAction returns the one RestAction built in Init with DELAY until a hostile
 * is seen.
 */
using UnityEngine;

public class PlayerResting : Dormant
{
	static float DELAY = 0.025f;
	RestAction restAction;

	public override void Init(Actor actor, IStateHandler prevState)
	{
		//player will rest until it can see hostiles
		restAction = new RestAction(DELAY);
	}
	
	public override bool ProcessTurn(Actor actor, FSM fsm)
	{
		if (actor.CanSeeHostiles())
		{
			// Returns true without any FSM transition.
			return true;
		} 
		
		return false;
	}

	public override IAction GetAction(ActionPool actionPool)
	{
		return restAction;
	}
}
