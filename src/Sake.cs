/*
 * Usable that adds an Inebriated status effect with bonus damage, bonus armour and duration to the
 * actor, then plays its sound when one is set.
 */
using UnityEngine;

public class Sake : Usable
{
    public GameObject inebriated;
    public int bonusDamage;
    public int bonusArmour;
    public int duration;

    public override void OnUse(Actor actor)
    {
        Inebriated effect = (Inebriated)StatusEffectIndex.MakeStatusEffect(inebriated);
        effect.Init(bonusDamage, bonusArmour, duration);
        actor.GetComponent<ActiveEffects>().AddStatusEffect(effect);

        if (sound != null)
        {
            EventManager.TriggerEventOneArg("play sfx", sound);
        }
    }
}
