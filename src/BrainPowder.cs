/*
 * Applies the base powder effect, then posts a localized feelings-type message on the "log" event
 * and changes the actor's sp by bonusSp.
 */
using System.Collections.Generic;
using UnityEngine;

public class BrainPowder : Powder
{
    public int bonusSp;

    public override void TakeEffect(Actor actor)
    {
        base.TakeEffect(actor);

        string logKey = "log";
        Dictionary<string, object> message = new Dictionary<string, object>();
        message.Add("message", LocalizationManager.instance.GetLocalizedValue("marrow_powder_effect"));
        message.Add("type", Log.LogType.FEELINGS);
        EventManager.TriggerEvent(logKey, message);

        actor.stats.sp.Change(bonusSp);
    }
}
