/*
 * Grants the actor a Protected status built from an armor bonus, a speed value and a turn count;
 * at max level, the scaling number is first added to the armor bonus.
 */
using UnityEngine;

public class Guard : GarravexAction {
	int extraAc;
	int speed;
	int turns;
	bool scales;

	public Guard(int extraAc, int speed, int turns, bool scales, float duration) {
		this.extraAc = extraAc;
		this.speed = speed;
		this.turns = turns;
		this.duration = duration;
		this.scales = scales;
	}

	public override ActionResult OnPerform() {
		if (scales) {
			extraAc += actor.characterProgression.AbilityScalingNumber();
		}
		Protected statusEffect = StatusEffectIndex.MakeStatusEffect(
			StatusEffectIndex.PROTECTED) as Protected;
		statusEffect.Init(extraAc, speed, turns);
		actor.GetComponent<ActiveEffects>().AddStatusEffect(statusEffect);
		return Succeed();
	}
}
