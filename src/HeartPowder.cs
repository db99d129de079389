/*
 * Applies the base powder effect, then posts a localized feelings-type message on the "log" event
 * and changes the actor's hp by bonusHp.
 */
using System.Collections.Generic;
using UnityEngine;

public class HeartPowder : Powder
{
    public int bonusHp;

    public override void TakeEffect(Actor actor)
    {
        base.TakeEffect(actor);

        string logKey = "log";
        Dictionary<string, object> message = new Dictionary<string, object>();
        message.Add("message", LocalizationManager.instance.GetLocalizedValue("heart_powder_effect"));
        message.Add("type", Log.LogType.FEELINGS);
        EventManager.TriggerEvent(logKey, message);

        actor.stats.hp.Change(bonusHp);
    }
}
