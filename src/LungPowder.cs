/*
 * Adds a Hasted status effect, initialized with a null first argument and the configured duration,
 * to the actor's active effects.
 */
using UnityEngine;

public class LungPowder : Powder
{
    public GameObject hasted;
    public int duration;

    public override void TakeEffect(Actor actor)
    {
        base.TakeEffect(actor);

        Hasted effect = (Hasted)StatusEffectIndex.MakeStatusEffect(hasted);
        effect.Init(null, duration);
        actor.GetComponent<ActiveEffects>().AddStatusEffect(effect);
    }
}
