/*
 * Applies an iron maiden status to the acting actor itself. The status is built through the status
 * index and cast to its concrete type. It is initialized with a damage fraction and a turn count.
 */
using UnityEngine;

public class IronMaiden : GarravexAction
{
    private float damagePart;
    private int turns;

    public IronMaiden(float damagePart, int turns, float duration)
    {
        this.damagePart = damagePart;
        this.turns = turns;
        this.duration = duration;
    }

    public override ActionResult OnPerform()
    {
        IronMaidenEffect status = (IronMaidenEffect)StatusEffectIndex.MakeStatusEffect(StatusEffectIndex.IRON_MAIDEN);
        status.Init(damagePart, turns);

        actor.GetComponent<ActiveEffects>().AddStatusEffect(status);

        return Succeed();
    }
}
