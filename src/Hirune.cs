/*
 * Adds a HiruneEffect built from hp and turns to the actor. When scales is set, the actor's
 * ability scaling number is first added to hp on this object.
 */
using UnityEngine;

public class Hirune : GarravexAction
{
    private int hp;
    private int turns;
    private bool scales;

    public Hirune(int hp, int turns, bool scales, float duration)
    {
        this.hp = hp;
        this.turns = turns;
        this.scales = scales;

        this.duration = duration;
    }

    public override ActionResult OnPerform()
    {
        if (scales)
            hp += actor.characterProgression.AbilityScalingNumber();

        HiruneEffect hirune = (HiruneEffect)StatusEffectIndex.MakeStatusEffect(StatusEffectIndex.HIRUNE);
        hirune.Init(hp, turns);
        actor.GetComponent<ActiveEffects>().AddStatusEffect(hirune);

        return Succeed();
    }
}
