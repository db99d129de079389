/*
 * Holds one weighted category of item entries built from this object's children. It maps prefabs
 * or prefab names to item codes and draws random item codes by weight. Awake numbers each child
 * entry as code plus its child position and sums totalWeight, so it must run before any lookup or
 * draw.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemCategory : MonoBehaviour
{
    public int code;
    public float weight;
    public ItemEntry[] items;
    float totalWeight;
    List<ItemEntry> tempItems;

    public int GetItemCode(Object prefab)
    {
        for (int i = 0; i < items.Length; i++)
        {
            if (items[i].prefab == prefab)
            {
                return items[i].itemIndex;
            }
        }
        return -1;
    }

    public int GetItemCode(string prefabName)
    {
        for (int i = 0; i < items.Length; i++)
        {
            // A prefab name shared by two entries always resolves to the earlier entry's code.
            if (items[i].prefab.name == prefabName)
            {
                return items[i].itemIndex;
            }
        }
        return -1;
    }

    public int ProcureRandomItemCode()
    {
        // Roulette-wheel pick: t is uniform in [0, totalWeight), and each entry's weight is
        // subtracted until t falls inside one. With weights 1 and 3 and t at 2.5, the first check
        // fails because 2.5 is at least 1, t becomes 1.5, and the second entry is returned.
        float t = Random.value * totalWeight;
        for (int i = 0; i < items.Length; i++)
        {
            if (items[i].weight == 0)
            {
                continue;
            }

            if (t < items[i].weight)
            {
                return items[i].itemIndex;
            }
            else
            {
                t -= items[i].weight;
            }
        }
        // Returns -1 if no positive-weight entry catches t, for example when every weight is zero.
        return -1;
    }

    public int ProcureRandomItemCode(float minWeight)
    {
        float weight = 0;
        // The reused list is cleared first, so entries from an earlier draw do not carry over.
        tempItems.Clear();

        foreach (ItemEntry item in items)
        {
            // Only entries whose weight is at least minWeight join the draw, and the wheel is
            // rebuilt from their summed weight.
            if (item.weight >= minWeight)
            {
                tempItems.Add(item);
                weight += item.weight;
            }
        }

        float t = Random.value * weight;
        for (int i = 0; i < tempItems.Count; i++)
        {
            if (tempItems[i].weight == 0)
            {
                continue;
            }

            if (t < tempItems[i].weight)
            {
                return tempItems[i].itemIndex;
            }
            else
            {
                t -= tempItems[i].weight;
            }
        }
        return -1;
    }

    void Awake()
    {
        int nrChildren = transform.childCount;
        items = new ItemEntry[nrChildren];
        totalWeight = 0;
        for (int i = 0; i < nrChildren; i++)
        {
            ItemEntry item = transform.GetChild(i).GetComponent<ItemEntry>();
            totalWeight += item.weight;
            // With code 100, the third child gets item code 102; codes therefore stay inside the
            // category only while it has fewer children than ItemIndex.codeBase.
            item.itemIndex = code + i;
            items[i] = item;
        }

        tempItems = new List<ItemEntry>();
    }
}
