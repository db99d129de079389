/*
 * Applies the base calorie change, then builds an Invisible status effect from the invisible
 * prefab, initializes it with the damage multiplier, evasion bonus and duration, and adds it to
 * the actor's active effects.
 */
using UnityEngine;

public class EyePowder : Powder
{
    public GameObject invisible;
    public int duration;
    public int damageMultiplier;
    public int evasionBonus;

    public override void TakeEffect(Actor actor)
    {
        base.TakeEffect(actor);

        Invisible effect = (Invisible)StatusEffectIndex.MakeStatusEffect(invisible);
        effect.Init(damageMultiplier, evasionBonus, duration);
        actor.GetComponent<ActiveEffects>().AddStatusEffect(effect);
    }
}
