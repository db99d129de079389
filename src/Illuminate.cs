/*
 * Blinds actors along the trajectory chosen during targeting, rolling a separate strength for each
 * target and giving every blinded target the same duration.
 */
using UnityEngine;

public class Illuminate : GarravexAction
{
    // trajectory is acquired from targetingPart
    public Vector2[] trajectory;
    private Dice effectStrength;
    private int effectDuration;

    public Illuminate(Dice effectStrength, int effectDuration, float duration)
    {
        this.effectStrength = effectStrength;
        this.effectDuration = effectDuration;

        this.duration = duration;
    }

    public override ActionResult OnPerform()
    {
        Level level = actor.game.level;
        Actor target = null;
        // trajectory must be set through targeting before this runs; cells without an actor are
        // skipped.
        foreach (Vector2 coordinate in trajectory)
        {
            target = level.ActorAt(coordinate);
            if (!object.ReferenceEquals(null, target))
            {
                Blinded blinded = (Blinded)StatusEffectIndex.MakeStatusEffect(StatusEffectIndex.BLINDED);
                blinded.Init(actor, effectStrength.Roll(), effectDuration);
                target.GetComponent<ActiveEffects>().AddStatusEffect(blinded);
            }
        }

        return Succeed();
    }
}
