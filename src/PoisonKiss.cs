/*
 * Applies a POISONED damage-over-time status to whoever stands on `placement`, using `damage` per
 * tick for `count` turns. At max level, the ability scaling number lengthens the poison rather
 * than raising its damage. An empty square still succeeds.
 */
using UnityEngine;

public class PoisonKiss : GarravexAction
{
	public Vector2 placement;
    private Dice damage;
    private int count;
    private bool scales;

    public PoisonKiss(Dice damage,
                        int count,
                        bool scales,
                        float duration)
	{
        this.damage = damage;
        this.count = count;
        this.scales = scales;
        this.duration = duration;
    }

    public override ActionResult OnPerform()
	{
        // Scaling is skipped when the actor has no characterProgression.
        if (scales && actor.characterProgression != null)
        {
            count += actor.characterProgression.AbilityScalingNumber();
        }

        Level level = actor.game.level;
        Actor target = level.ActorAt(placement);
        if (target != null)
        {
            DamageEachTurn poisoned = (DamageEachTurn)StatusEffectIndex.MakeStatusEffect(StatusEffectIndex.POISONED);
            // The poisoner is recorded as the source of the damage-over-time status.
            poisoned.Init(actor, damage, count);
            target.GetComponent<ActiveEffects>().AddStatusEffect(poisoned);
        }

		return Succeed();	
}

}
