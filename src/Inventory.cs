/*
 * Holds up to size items for an actor. Adding an item equips it, clears its parent, moves it to
 * INVENTORY_LAYER and subscribes its Ticker to the tick event, which TurnAction fires each turn.
 * Removal undoes each of these except the parent. Every add or remove sends inventoryUpdated with
 * the live list. Snapshot saves each item's index and IPersistent data, and loading rebuilds the
 * items through ItemIndex.MakeItem and re-adds them in restore mode.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;
using System;

[Serializable]
public class InventoryTickEvent : UnityEvent<Inventory> { };
[Serializable]
public class InventoryUpdatedEvent : UnityEvent<List<Item>> { };

public class Inventory : MonoBehaviour, IPersistent, TurnExecutor.ITurnListener {

    private const int INVENTORY_LAYER = 10;
    private const string KEY = "inventory";

    public InventoryUpdatedEvent inventoryUpdated;
    public int size = 5;
    
    private InventoryTickEvent tickEvent;

    private List<Item> items;

    void Awake()
    {
        this.items = new List<Item>();
        this.tickEvent = new InventoryTickEvent();
    }

    public int Count
    {
        get
        {
            return this.items.Count;
        }
    }

    public bool IsFull()
    {
        return this.items.Count >= this.size;
    }

    public bool Contains(Item item) {
        return this.items.Contains(item);
    }

    public bool Contains(int itemIndex) {
        foreach (Item item in this.items) {
            if (item.itemIndex == itemIndex) {
                return true;
            }
        }
        return false;
    }

    public void AddBunchOfItems(List<Item> newItems)
    {
        
        // Example: size 5, 3 held, 4 new gives itemsToDrop = 4 - 2 = 2. The first 2 new items are
        // taken and the last 2 are dropped at the actor's position through the level.
        int itemsToDrop = newItems.Count - (this.size - this.items.Count);
        if (itemsToDrop <= 0)
        {
            foreach (Item item in newItems)
            {
                this.AddItem(item);
            }
        }
        else
        {
            Actor yokai = this.GetComponent<Actor>();
            int itemsToTake = newItems.Count - itemsToDrop;
            List<Item> takenItems = newItems.GetRange(0, itemsToTake);
            foreach (Item item in takenItems)
            {
                this.AddItem(item);
            }
            yokai.game.level.AddBunchOfItems(newItems.GetRange(itemsToTake, itemsToDrop), yokai.transform.position);
        }
    }

    public int Priority
    {
        get
        {
            return 1003;
        }
    }

    public void AddItem(Item item)
    {
        this.AddItem(item, false, this.items.Count);
    }

    public void AddItem(Item item, bool restoring)
    {
        this.AddItem(item, restoring, this.items.Count);
    }

    private void AddItem(Item item, bool restoring, int index) 
    {
        // A full inventory ignores the add silently, so callers must check IsFull first.
        if (this.items.Count >= this.size)
        {
            return;
        }
        this.items.Insert(index, item);

        Equippable equippable = item.GetComponent<Equippable>();
		if (equippable != null) {
            // When restoring, only items flagged equipOnRestore are re-equipped.
            if (!restoring || equippable.equipOnRestore) {
			    equippable.OnEquip (this.GetComponent<Actor>(), restoring);
            }
		}
        item.transform.parent = null;
        item.gameObject.layer = Inventory.INVENTORY_LAYER;
        Ticker itemTicker = item.GetComponent<Ticker>();
        if (itemTicker != null)
        {
            this.tickEvent.AddListener(itemTicker.ProcessTurnInventory);
        }
        // Listeners receive the internal list itself, not a copy.
        this.inventoryUpdated.Invoke(this.items);
    }

    public void ReplaceItem(Item newItem, Item oldItem)
    {
        // The index is taken before removal. Inserting at it afterwards puts the new item in the
        // old item's slot.
        int index = this.items.IndexOf(oldItem);
        this.RemoveItem(oldItem);
        this.AddItem(newItem, false, index);
    }

    public void RemoveItem(Item item) 
    {
        this.items.Remove(item);
        Equippable equippable = item.GetComponent<Equippable>();
		if (equippable != null) {
			equippable.OnUnEquip (this.GetComponent<Actor>());
		}
        // Removed items go back to layer 0.
        item.gameObject.layer = 0;
        Ticker itemTicker = item.GetComponent<Ticker>();
        if (itemTicker != null)
        {
            this.tickEvent.RemoveListener(itemTicker.ProcessTurnInventory);
        }
        this.inventoryUpdated.Invoke(this.items);
    }

    /// <summary>
    /// This is the live list, so callers that modify it change the inventory without the equip,
    /// layer or ticker handling.
    /// </summary>
    public List<Item> GetItems() {
        return this.items;
    }

    public List<Item> RemoveAllItems() {
        // Iterates over a copy because RemoveItem modifies items during the loop.
        List<Item> allItems = new List<Item>();
        allItems.AddRange(this.items);
        foreach (Item item in allItems) {
            this.RemoveItem(item);
        }
        return allItems;
    }

    public void SaveToDictionary(Dictionary<string, object> dictionary) 
    {
        dictionary.Add(Inventory.KEY, new Snapshot(this));
    }

    public void LoadFromDictionary(Dictionary<string, object> dictionary) 
    {
        Snapshot invSnapshot = (Snapshot)dictionary[Inventory.KEY];
        // Items are restored in saved order; itemSnapshots[i] belongs to itemIndices[i].
        for (int i = 0; i < invSnapshot.itemIndices.Length; i ++) 
        {
            Item item = ItemIndex.MakeItem(invSnapshot.itemIndices[i], Vector3.zero);
            IPersistent[] persistentComponents = item.GetComponents<IPersistent>();
            if (persistentComponents != null)
            {
                Dictionary<string, object> itemSnapshot = invSnapshot.itemSnapshots[i];
                foreach (IPersistent comp in persistentComponents)
                {
                    comp.LoadFromDictionary(itemSnapshot);
                }
            }
            // Restore mode lets Equippable skip or adapt equipping for a loaded item.
            this.AddItem(item, true);
        }
    }

    public void TurnAction()
    {
        this.tickEvent.Invoke(this);
    }

    [Serializable]
    public class Snapshot {
        public int[] itemIndices;
        public List<Dictionary<string, object>> itemSnapshots;

        public Snapshot(Inventory inventory) {
            int i = 0;
            this.itemIndices = new int[inventory.items.Count];
            this.itemSnapshots = new List<Dictionary<string, object>>();
            foreach (Item item in inventory.items) {
                IPersistent[] persistentComponents = item.GetComponents<IPersistent>();
                if (persistentComponents != null)
                {
                    Dictionary<string, object> itemSnapshot = new Dictionary<string, object>();
                    foreach (IPersistent comp in persistentComponents)
                    {
                        comp.SaveToDictionary(itemSnapshot);
                    }
                    // itemSnapshots[i] is kept paired with itemIndices[i].
                    this.itemSnapshots.Insert(i, itemSnapshot);
                }
                this.itemIndices[i ++] = item.itemIndex;
            }
        }
    }
}
