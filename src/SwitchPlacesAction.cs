/*
 * Swaps two actors in the level and sends each an OnPositionChanged message carrying its own
 * former position.
 */
using UnityEngine;

public class SwitchPlacesAction : GarravexAction {
	private Actor actorA;
	private Actor actorB;
	
	public SwitchPlacesAction (Actor actorA, Actor actorB) {
		this.actorA = actorA;
		this.actorB = actorB;
	}
	
	public override ActionResult OnPerform () {
		game.level.DirtyUnitVisibility();
		// Positions are read before SwitchActors, so each message carries the pre-swap position.
		Vector3 pos1 = actorA.transform.position;
		Vector3 pos2 = actorB.transform.position;
		game.level.SwitchActors(actorA, actorB);
		actorA.SendMessage("OnPositionChanged", pos1);
		actorB.SendMessage("OnPositionChanged", pos2);
		return ActionResult.SUCCESS;
	}
}
