/*
 * Makes every actor in the caster's field of view bleed. Each one gets a Bleeding status with hp
 * loss per turn, hp loss per movement and a turn count. At max level the turn count is raised by
 * the caster's scaling number.
 */
using System.Collections.Generic;
using UnityEngine;

public class Torment : GarravexAction
{
    private int hpLossOnTurn;
    private int hpLossOnMovement;
    private int turns;
    private bool scales;

    public Torment(int hpLossOnTurn, int hpLossOnMovement, int turns, bool scales, float duration)
    {
        this.hpLossOnTurn = hpLossOnTurn;
        this.hpLossOnMovement = hpLossOnMovement;
        this.turns = turns;
        this.scales = scales;
        this.duration = duration;
    }

    public override ActionResult OnPerform()
    {
        if (scales)
        {
            turns += actor.characterProgression.AbilityScalingNumber();
        }

        List<Actor> visibles = actor.ActorsInFov();
        foreach (Actor visible in visibles)
        {
            // A separate status instance is created for each actor, so the bleeds do not share
            // state.
            Bleeding status = (Bleeding)StatusEffectIndex.MakeStatusEffect(StatusEffectIndex.BLEEDING);
            status.Init(actor, hpLossOnTurn, hpLossOnMovement, turns);

            visible.GetComponent<ActiveEffects>().AddStatusEffect(status);
        }

        return Succeed();
    }
}
