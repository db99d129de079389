/*
 * Gives the actor a Passwall status for the given turns and moves it to placement.
 */
using UnityEngine;

public class Passwall : GarravexAction {
	public Vector2 placement;
	int turns;

	public Passwall(int turns, float duration) {
		this.turns = turns;
		this.duration = duration;
	}

	public override ActionResult OnPerform() {
		PasswallEffect statusEffect = StatusEffectIndex.MakeStatusEffect(
			StatusEffectIndex.PASSWALL) as PasswallEffect;
		statusEffect.Init(null, turns);
		actor.GetComponent<ActiveEffects>().AddStatusEffect(statusEffect);

		// Visibility is marked dirty before the move, and paths are rebuilt around the new cell
		// after it; only a player actor refreshes its field of view.
		game.level.DirtyUnitVisibility();
		actor.SetPosition((Vector3)placement, true);
		game.level.RegeneratePathsAroundPoint((Vector3)placement);
		if (actor.brain.IsPlayer())
			game.level.RefreshVisibility(actor.fov);

		return Succeed();
	}
}
