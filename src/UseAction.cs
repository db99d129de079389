/*
 * Uses an item: it logs the use, calls OnUse, removes the item from the actor's inventory or
 * otherwise from the level, broadcasts OnConsumed with the item's index, and destroys the item's
 * object.
 */
using UnityEngine;

public class UseAction : GarravexAction {
    private Usable usable;

    public UseAction(Usable usable) {
        this.usable = usable;
    }

    public override ActionResult OnPerform() {
        Item item = usable.GetComponent<Item>();

        EventManager.TriggerEvent("log", new System.Collections.Generic.Dictionary<string, object> { 
                { "message", LocalizationManager.instance.GetLocalizedValue("use_stuff") },
                { "_subject", actor.GetName() },
                { "_verb", usable.verb },
                { "_object", item.itemName },
                { "isPlayer", actor.brain.IsPlayer() }
        });

        usable.OnUse(actor);

        Inventory inv = actor.GetComponent<Inventory>();
        // An item that is not in the inventory is treated as lying on the level.
        if (inv.Contains(item)) {
            inv.RemoveItem(item);
            EventManager.TriggerEventNoArgs("inventory update");
        }
        else {
            game.level.RemoveItem(item); 
        }

        // Sent before the item is destroyed, while its object still exists.
        actor.BroadcastMessage("OnConsumed", item.itemIndex, SendMessageOptions.DontRequireReceiver);

        // on successful actions made with some equipment, we shouldn't brace for body blocks
        actor.previousPosition = Vector3.zero;

        GameObject.Destroy(item.gameObject);
        return Succeed();
    }
}
