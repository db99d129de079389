/*
 * Applies the base powder effect, posts a localized feelings-type message, then changes the
 * actor's hp by bonusHp and sp by bonusSp.
 */
using System.Collections.Generic;
using UnityEngine;

public class MixedPowder : Powder
{
    public int bonusHp;
    public int bonusSp;

    public override void TakeEffect(Actor actor)
    {
        base.TakeEffect(actor);

        string logKey = "log";
        Dictionary<string, object> message = new Dictionary<string, object>();
        message.Add("message", LocalizationManager.instance.GetLocalizedValue("blend_powder_effect"));
        message.Add("type", Log.LogType.FEELINGS);
        EventManager.TriggerEvent(logKey, message);

        actor.stats.hp.Change(bonusHp);
        actor.stats.sp.Change(bonusSp);
    }
}
