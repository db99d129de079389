/*
 * Terrifies each actor in the actor's field of view that is not already terrified. The effect
 * carries damage only while the screamer is invisible and damageAmount is positive; otherwise each
 * target's effect gets 0.
 */
using System.Collections.Generic;
using UnityEngine;

public class Scream : GarravexAction
{
    private int damageAmount;
    private int turns;
    private bool scales;

    public Scream(int damageAmount, int turns, bool scales, float duration)
    {
        this.damageAmount = damageAmount;
        this.turns = turns;
        this.scales = scales;

        this.duration = duration;
    }

    public override ActionResult OnPerform()
    {
        bool invisible = false;
        // At scaling level the scaling number is added to this dice's shift, but only in the
        // invisible case.
        Dice damageDice = new Dice(damageAmount, 2);
        if ((damageAmount > 0) && actor.GetComponent<ActiveEffects>().UnderEffect(StatusEffectIndex.INVISIBLE))
        {
            invisible = true;
            if (scales)
            {
                damageDice = new Dice(damageDice);
                damageDice.shift += actor.characterProgression.AbilityScalingNumber();
            }
        }

        List<Actor> actorsInFov = actor.ActorsInFov();
        foreach (Actor target in actorsInFov)
        {
            ActiveEffects e = target.GetComponent<ActiveEffects>();
            if (!e.UnderEffect(StatusEffectIndex.TERRIFIED))
            {
                Terrified terrified = (Terrified)StatusEffectIndex.MakeStatusEffect(StatusEffectIndex.TERRIFIED);
                // Damage is rolled separately for each target.
                terrified.Init(actor, invisible ? damageDice.Roll() : 0, target, turns);
                e.AddStatusEffect(terrified);
            }
        }

        return Succeed();
    }
}
