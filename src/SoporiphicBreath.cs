/*
 * Puts actors on the trajectory to sleep, each with probability chance, using a separate random
 * draw for each occupied cell.
 */
using UnityEngine;

public class SoporiphicBreath : GarravexAction
{
    // trajectory is acquired from targetingPart
    public Vector2[] trajectory;
    private float chance;
    private int effectDuration;

    public SoporiphicBreath(float chance, int effectDuration, float duration)
    {
        this.chance = chance;
        this.effectDuration = effectDuration;

        this.duration = duration;
    }

    public override ActionResult OnPerform()
    {
        Level level = actor.game.level;
        Actor target = null;
        foreach (Vector2 coordinate in trajectory)
        {
            target = level.ActorAt(coordinate);
            // Random.value lies in 0 to 1 inclusive, so a chance of 1 always succeeds.
            if (!object.ReferenceEquals(null, target) && Random.value <= chance)
            {
                Sleep sleep = (Sleep)StatusEffectIndex.MakeStatusEffect(StatusEffectIndex.SLEEP);
                // The sleep effect is started with no source actor.
                sleep.Init(null, effectDuration);
                target.GetComponent<ActiveEffects>().AddStatusEffect(sleep);
            }
        }
        
        return Succeed();
    }
}
