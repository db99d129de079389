/*
 * Food effect that adds a TofuDefense status effect, initialized with the defense bonus and
 * duration, to the actor's active effects.
 */
using UnityEngine;

public class TofuEffect : FoodEffect
{
    public GameObject tofuDefense;
    public int bonusDefense;
    public int duration;

    public override void AffectActor(Actor actor)
    {
        TofuDefense effect = (TofuDefense)StatusEffectIndex.MakeStatusEffect(tofuDefense);
        effect.Init(bonusDefense, duration);
        actor.GetComponent<ActiveEffects>().AddStatusEffect(effect);
    }
}
