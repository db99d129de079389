/*
 * Performs a melee attack on the actor at a given index. When the player can see the defender, it
 * also spawns a freezing breath effect at the defender's position, mirrored and rotated to point
 * from the attacker's side.
 */
using UnityEngine;

public class YukiOnnaAttackAction : GarravexAction {

	public int defenderIndex;

	GameObject freezingBreath;

	public YukiOnnaAttackAction(int defenderIndex, GameObject freezingBreath) {
		this.defenderIndex = defenderIndex;
		this.freezingBreath = freezingBreath;
	}

	public override ActionResult OnPerform() {

		// An index with no actor fails the action before any attack is made.
		Actor defender = actor.game.level.GetActorByIndex (defenderIndex);

		if (defender == null) {
			return Fail ();
		}
			
		// The position is read before the attack, so the breath is placed where the defender stood
		// at that moment.
		Vector3 defenderPos = defender.transform.position;
		actor.AttackAnother (this, defenderIndex);

		if (defender.visibility.playerVisible) {

			GameObject go = GameObject.Instantiate (freezingBreath, defenderPos, Quaternion.identity);

			// Facing left mirrors the breath on x. A defender above or below then rotates it by 90
			// degrees, with the sign flipped by facing so that the mirror and the turn agree. A
			// defender on the same row gets no rotation.
			if (!actor.facingRight) {
				go.transform.localScale = new Vector3 (-1, 1, 1);
			}

			Vector3 relativePos = defenderPos - actor.transform.position;

			if (relativePos.y > 0) {          
				int ang = actor.facingRight ? 90 : -90; 					  
				go.transform.localRotation = Quaternion.AngleAxis (ang, new Vector3(0,0,1));
			} else if (relativePos.y < 0) {
				int ang = actor.facingRight ? -90 : 90; 
				go.transform.localRotation = Quaternion.AngleAxis (ang, new Vector3(0,0,1));
			}
            
			Effect effect = go.GetComponent<Effect> ();
			effect.Init (actor, actor.game.level);
		}
			
		return Succeed ();
	}

}
