/*
 * Adds a shinigami mask status to the acting actor for the given number of turns. The status is
 * initialized with null and the turn count.
 */
using UnityEngine;

public class ShinigamiMask : GarravexAction
{
    private int turns;

    public ShinigamiMask(int turns, float duration)
    {
        this.turns = turns;
        this.duration = duration;
    }

    public override ActionResult OnPerform()
    {
        ShinigamiMaskEffect status = (ShinigamiMaskEffect)StatusEffectIndex.MakeStatusEffect(StatusEffectIndex.SHINIGAMI_MASK);
        status.Init(null, turns);

        actor.GetComponent<ActiveEffects>().AddStatusEffect(status);

        return Succeed();
    }
}
