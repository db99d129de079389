/*
 * Base for equipment hooks: OnEquip and OnUnEquip post a localized message on the "log" event,
 * then call the virtual OnEquipped or OnUnEquipped that subclasses override to apply or undo their
 * bonus. Messages are skipped when the actor is dead or equipMessage is empty, and equipping with
 * restoring set also stays silent.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class Equippable : MonoBehaviour
{
    public string equipMessage;
    public string equipMessageKey;
    public string unequipMessage;
    public string unequipMessageKey;
    public bool equipOnRestore;

    public void OnEquip(Actor actor, bool restoring)
    {
        if (!restoring && !actor.status.isDead && equipMessage != string.Empty)
        {
            string logKey = "log";
            Dictionary<string, object> message = new Dictionary<string, object>();
            message.Add("message", LocalizationManager.instance.GetLocalizedValue(equipMessageKey));
            EventManager.TriggerEvent(logKey, message);
        }
        // The subclass hook runs whether or not a message was logged, so bonuses apply even for a
        // dead actor or during a restore.
        OnEquipped(actor);
    }

    protected virtual void OnEquipped(Actor actor)
    {

    }

    public void OnUnEquip(Actor actor)
    {
        if (!actor.status.isDead && equipMessage != string.Empty)
        {
            string logKey = "log";
            Dictionary<string, object> message = new Dictionary<string, object>();
            message.Add("message", LocalizationManager.instance.GetLocalizedValue(unequipMessageKey));
            EventManager.TriggerEvent(logKey, message);
        }
        // This undo hook must reverse exactly what OnEquipped applied, or repeated equip and
        // unequip cycles will drift the actor's stats.
        OnUnEquipped(actor);
    }

    protected virtual void OnUnEquipped(Actor actor)
    {

    }
}
