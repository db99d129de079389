/*
 * Hits the actor at placement, then makes both attacker and victim spend extra energy in
 * proportion to their speed.
 */
using UnityEngine;

public class Crush : GarravexAction {
	public Vector2 placement;
	Dice damage;
	int count;
	bool scales;

	public Crush(Dice damage, int count, bool scales, float duration) {
		this.damage = damage;
		// Stored as one less: a count of 3 makes each side spend 2 * Speed() energy here.
		this.count = count - 1;
		this.scales = scales;
		this.duration = duration;
	}

	public override ActionResult OnPerform() {
		if (scales) {
			damage = new Dice(damage);
			damage.shift += actor.characterProgression.AbilityScalingNumber();
		}
		Level level = actor.game.level;
		Actor victim = level.ActorAt(placement);
		if (victim != null) {
			Attack attack = new Attack(damage.Roll(), Attack.MAX_TO_HIT);
			attack.Perform(this, actor, victim);
			victim.energy.Spend(victim.stats.Speed() * count);
		}
		actor.energy.Spend(actor.stats.Speed() * count);

		return Succeed();
	}
}
