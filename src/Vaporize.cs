/*
 * Puts a Vaporized status effect on the acting actor itself, passing it damage dice, a turn count,
 * freezing settings and the snowpath flag. At max level, damage and freezing duration are first
 * raised by the progression's scaling value.
 */
using UnityEngine;

public class Vaporize : GarravexAction {

    Dice damage;

	int turns;

	float freezingChance;
	int freezingDamage;
	int freezingSlowdown;
	int freezingDuration;

	bool snowpath;

	bool scales;

	public Vaporize(Dice damage, int turns, float freezingChance,
        int freezingDamage, int freezingSlowdown, int freezingDuration, bool snowpath, bool scales, float duration) {
        this.damage = damage;
		this.turns = turns;

		this.freezingChance = freezingChance;
		this.freezingDamage = freezingDamage;
		this.freezingSlowdown = freezingSlowdown;
		this.freezingDuration = freezingDuration;

		this.snowpath = snowpath;

		this.scales = scales;
		// The extra 0.1 s is added once here, so a 1.0 s clip gives a 1.1 s action.
		this.duration = duration + 0.1f; // wait for animation
	}

	public override ActionResult OnPerform() { 

		if (scales) {
            int plus = actor.characterProgression.AbilityScalingNumber();

            // Copying leaves the caller's Dice unshifted, and the shifted copy replaces the field.
            damage = new Dice(damage);
            damage.shift += plus;

            freezingDuration += plus;
        }

		Vaporized effect = (Vaporized) StatusEffectIndex.MakeStatusEffect (StatusEffectIndex.VAPORIZED);
		effect.Init (damage, freezingChance, freezingDamage, freezingSlowdown, freezingDuration, snowpath, turns);
		actor.GetComponent<ActiveEffects> ().AddStatusEffect (effect);

		return Succeed ();
	}
}
