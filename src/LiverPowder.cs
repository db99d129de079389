/*
 * Posts a localized feelings-type message, clears the actor's status effects with
 * RemoveStatusEffects(true), then adds a new liver powder status effect set up with the resistance
 * chance and duration.
 */
using System.Collections.Generic;
using UnityEngine;

public class LiverPowder : Powder
{
    public GameObject liverPowderEffect;
    public float chanceToResistNegativeEffects;
    public int duration;

    public override void TakeEffect(Actor actor)
    {
        base.TakeEffect(actor);

        string logKey = "log";
        Dictionary<string, object> message = new Dictionary<string, object>();
        message.Add("message", LocalizationManager.instance.GetLocalizedValue("liver_powder_effect"));
        message.Add("type", Log.LogType.FEELINGS);
        EventManager.TriggerEvent(logKey, message);

        ActiveEffects activeEffects = actor.GetComponent<ActiveEffects>();
        // Clearing runs before the add, so the new effect is not removed by this same call.
        activeEffects.RemoveStatusEffects(true);

        LiverPowderEffect effect = (LiverPowderEffect)StatusEffectIndex.MakeStatusEffect(liverPowderEffect);
        effect.Init(chanceToResistNegativeEffects, duration);
        activeEffects.AddStatusEffect(effect);
    }
}
