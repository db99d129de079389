/*
 * Counts ticksLeft down once per processed turn, whether the item is on the level or in an
 * inventory. At zero it swaps its item for a new item made from the replacement prefab and
 * destroys itself. The inventory path also signals an inventory update and logs a localized
 * message. The countdown is saved and restored under one key.
 */
using System.Collections.Generic;
using UnityEngine;

public class Rotting : Ticker, IPersistent
{
    private static string KEY = "rotting_ticks";
    public GameObject replacement;
    public string messageKey;
    public int ticksLeft = 50;

    public override void ProcessTurnLevel(Level level)
    {
        // The pre-decrement with == 0 fires on the ticksLeft-th call; with the default 50, the
        // fiftieth turn replaces the item.
        if (--ticksLeft == 0)
        {
            level.ReplaceItem(ItemIndex.MakeItem(replacement, transform.position), GetComponent<Item>());
            Destroy(gameObject);
        }
    }

    public override void ProcessTurnInventory(Inventory inventory)
    {
        if (--ticksLeft == 0)
        {
            inventory.ReplaceItem(ItemIndex.MakeItem(replacement, transform.position), GetComponent<Item>());
            // The update event is raised right after the swap, so listeners see the replacement
            // item.
            EventManager.TriggerEventNoArgs("inventory update");
            Destroy(gameObject);

            string logKey = "log";
            Dictionary<string, object> message = new Dictionary<string, object>();
            message.Add("message", LocalizationManager.instance.GetLocalizedValue(messageKey));
            EventManager.TriggerEvent(logKey, message);
        }
    }

    public void SaveToDictionary(Dictionary<string, object> dictionary)
    {
        dictionary.Add(KEY, ticksLeft);
    }

    public void LoadFromDictionary(Dictionary<string, object> dictionary)
    {
        // Unlike MadeFrom, this reads the key directly, so a dictionary without it throws instead
        // of keeping the default.
        ticksLeft = (int)dictionary[KEY];
    }
}
