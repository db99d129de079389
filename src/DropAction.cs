/*
 * Drops a carried item at the actor's tile. The effects on that tile each get a chance to absorb
 * the item. If none does, the item is placed on the level and a log line is written. In every
 * successful case the item leaves the inventory and its drop sound plays.
 */
using System.Collections.Generic;
using UnityEngine;

public class DropAction : GarravexAction
{
    private Item item;

    public DropAction(Item item)
    {
        this.item = item;
    }

    public override ActionResult OnPerform()
    {
        Inventory inventory = actor.GetComponent<Inventory>();
        // Fails without side effects if there is no inventory, it is empty, the item is null or it
        // is not carried.
        if (inventory == null || inventory.Count == 0 || item == null || !inventory.Contains(item))
        {
            return Fail();
        }

        bool handled = false;
        EffectPile pile = game.level.EffectsAt(actor.transform.position);
        if (pile != null)
        {
            foreach (Effect effect in pile.GetEffects())
            {
                // The first effect whose HandleItem returns true takes the item. The ground
                // placement and the log line are then skipped.
                if (effect.HandleItem(item))
                {
                    handled = true;
                    break;
                }
            }
        }

        if (!handled)
        {
            item.transform.localPosition = actor.transform.localPosition;
            game.level.AddItem(item);

            EventManager.TriggerEvent("log", new Dictionary<string, object>
            {
                {"message", LocalizationManager.instance.GetLocalizedValue("drop_something")},
                {"_subject", actor.GetName()},
                {"_object", item.itemName},
                {"isPlayer", actor.brain.IsPlayer()},
            });
        }

        // Runs whether or not an effect absorbed the item.
        inventory.RemoveItem(item);
        EventManager.TriggerEventNoArgs("inventory update");

        // The item must have a Takable component to supply its drop sound.
        EventManager.TriggerEventOneArg("play sfx", item.GetComponent<Takable>().dropSfx);

        return Succeed();
    }
}
