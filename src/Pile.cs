/*
 * Holds up to SIZE items on one level tile and converts them to and from a serializable Snapshot.
 * Saving records each non-null item's code plus a dictionary filled by all its IPersistent
 * components. Loading recreates each item from its code through ItemIndex, feeds it the matching
 * dictionary and subscribes any Ticker on it to the level's tick event. Adding to a full pile
 * destroys the new item instead of storing it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Pile
{
    public static int SIZE = 5;

    public int x;
    public int y;
    List<Item> items;

    public Pile(Vec2d position)
    {
        this.x = position.x;
        this.y = position.y;
        items = new List<Item>();
    }

    public Pile(Snapshot snapshot, Level level)
    {
        this.x = snapshot.x;
        this.y = snapshot.y;
        Vector3 position = new Vector3(x, y, 0);
        items = new List<Item>();
        // itemIndices and itemSnapshots are read with the same index i, so the two must line up
        // one to one.
        for (int i = 0; i < snapshot.itemIndices.Length; i++)
        {
            Item item = ItemIndex.MakeItem(snapshot.itemIndices[i], position);
            IPersistent[] persistents = item.GetComponents<IPersistent>();

            if (persistents != null)
            {
                Dictionary<string, object> itemSnapshot = snapshot.itemSnapshots[i];
                foreach (IPersistent p in persistents)
                {
                    p.LoadFromDictionary(itemSnapshot);
                }
            }
            items.Add(item);

            Ticker itemTicker = item.GetComponent<Ticker>();
            if (itemTicker != null)
            {
                // Only items rebuilt here are hooked to the tick event by this class; AddItem does
                // no subscribing.
                level.tickEvent.AddListener(itemTicker.ProcessTurnLevel);
            }
        }
    }

    /// <summary>
    /// Adds an item to the pile.
    /// </summary>
    /// <param name="item">Item to add</param>
    /// <param name="index">Place in the pile to put the item</param>
    public void AddItem(Item item, int index)
    {
        if (IsFull())
        {
            // The incoming item's game object is destroyed, so the caller's reference no longer
            // points to a live object.
            MonoBehaviour.Destroy(item.gameObject);
        }
        else
        {
            // An index past the end is clamped to an append; for example, index 7 on a 3-item pile
            // inserts at 3.
            if (index > items.Count)
            {
                index = items.Count;
            }

            items.Insert(index, item);
        }
    }

    public int AddItem(Item item)
    {
        if (IsFull())
        {
            MonoBehaviour.Destroy(item.gameObject);
        }
        else
        {
            items.Add(item);
        }
        // When the pile was full nothing is added, so the value is the index of the last existing
        // item, SIZE - 1.
        return items.Count - 1;
    }

    public bool Contains(Item item)
    {
        return items.Contains(item);
    }

    public bool Contains(int itemIndex)
    {
        foreach (Item item in items)
        {
            if (item.itemIndex == itemIndex)
            {
                return true;
            }
        }
        return false;
    }

    public void RemoveItem(Item item)
    {
        items.Remove(item);
    }

    public int ItemCount()
    {
        return items.Count;
    }

    public List<Item> GetItems()
    {
        // This is the live list rather than a copy, so callers that change it change the pile.
        return items;
    }

    public void SetVisible(bool on)
    {
        for (int i = 0; i < items.Count; i++)
        {
            // Items with no sprite renderer are skipped.
            if (items[i].spriteRenderer != null)
            {
                items[i].spriteRenderer.enabled = on;
            }
        }
    }

    public bool IsFull()
    {
        // With SIZE 5, a pile holding five items counts as full.
        return items.Count >= SIZE;
    }

    public Snapshot TakeSnapshot()
    {
        return new Snapshot(this);
    }

    [Serializable]
    public class Snapshot
    {
        public int x;
        public int y;
        public int[] itemIndices;
        public List<Dictionary<string, object>> itemSnapshots;

        public Snapshot(Pile pile)
        {
            this.x = pile.x;
            this.y = pile.y;
            int i = 0;
            // For example, four entries with one null give a length-4 array that ends up with
            // length 3.
            itemIndices = new int[pile.items.Count];
            itemSnapshots = new List<Dictionary<string, object>>();
            foreach (Item item in pile.items)
            {
                // Null entries are skipped; itemIndices is trimmed to the saved count afterwards.
                if (item == null)
                {
                    continue;
                }

                IPersistent[] persistents = item.GetComponents<IPersistent>();

                if (persistents != null)
                {
                    Dictionary<string, object> itemSnapshot = new Dictionary<string, object>();
                    foreach (IPersistent persistent in persistents)
                    {
                        persistent.SaveToDictionary(itemSnapshot);
                    }
                    // Inserting at i keeps each dictionary at the same position as the code stored
                    // in itemIndices[i].
                    itemSnapshots.Insert(i, itemSnapshot);
                }
                itemIndices[i++] = item.itemIndex;
            }
            Array.Resize(ref itemIndices, i);
        }
    }
}
