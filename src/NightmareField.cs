/*
 * Gives every sleeping actor in the actor's field of view a Nightmares effect, using the damage
 * dice and turn count. When scaling, the dice shift is first raised by the actor's scaling number.
 */
using System.Collections.Generic;
using UnityEngine;

public class NightmareField : GarravexAction
{
    private Dice damage;
    private int turns;
    private bool scales;

    public NightmareField(Dice damage, int turns, bool scales, float duration)
    {
        this.damage = damage;
        this.turns = turns;
        this.scales = scales;

        this.duration = duration;
    }

    public override ActionResult OnPerform()
    {
        if (scales)
        {
            // The shift is added to a newly built Dice, which then replaces the field; the Dice
            // object passed in is not shifted.
            damage = new Dice(damage);
            damage.shift += actor.characterProgression.AbilityScalingNumber();
        }

        List<Actor> actorsInFov = actor.ActorsInFov();
        foreach (Actor target in actorsInFov)
        {
            if (target.status.isAsleep)
            {
                Nightmares n = (Nightmares)StatusEffectIndex.MakeStatusEffect(StatusEffectIndex.NIGHTMARES);
                n.Init(actor, damage, turns);
                target.GetComponent<ActiveEffects>().AddStatusEffect(n);
            }
        }

        return Succeed();
    }
}
