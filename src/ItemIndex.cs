using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Registry of categories keyed by code; an item code is the category code plus its position in the
/// category.
/// </summary>
public class ItemIndex : MonoBehaviour
{
    /// <summary>
    /// Category codes are multiples of codeBase, so each category holds at most 100 items before
    /// codes collide.
    /// </summary>
    public const int AMULETS_CATEGORY = 0;
    public const int FOOD_CATEGORY = 100;
    public const int POWDERS_CATEGORY = 200;
    public const int SCROLLS_CATEGORY = 300;
    public const int CORPSES_CATEGORY = 400;
    public const int CORPSE = 400;
    public const int PILE_OF_BONES = 401;
    public const int ALCOHOL_CATEGORY = 500;
    public const int BEARTRAP = 600;

    public static ItemIndex instance;
    public GameObject amuletReplacement;
    public List<int> placedAmulets;
    
    /// <summary>
    /// Code 203 splits into category 200 and position 3.
    /// </summary>
    public static int codeBase = 100;
    static Dictionary<int, ItemCategory> categories;
    static float totalWeight;

    /// <summary>
    /// Creates a copy of a default Item based on the specified prefab.
    /// </summary>
    /// <param name="prefab">Prefab of an Item to copy from.</param>
    /// <returns>A new instance of an Item with the same properties as the prefab.</returns>
    public static Item MakeItem(Object prefab, Vector3 position)
    {
        GameObject itemObject = (GameObject)Instantiate(prefab, position, Quaternion.identity);

        Item item = itemObject.GetComponent<Item>();
        // The index and category are looked up by prefab, so a prefab outside every category gets
        // -1 for both.
        item.itemIndex = GetItemCode(prefab);
        item.itemCategory = GetItemCategory(prefab);
        return item;
    }

    public static Item MakeItem(int code, Vector3 position)
    {
        int categoryCode = CategoryCode(code);
        int positionInCategory = code - categoryCode;
        // Fails if the code's category or position doesn't exist, for example -1 or a code beyond
        // the category's size.
        return MakeItem(categories[categoryCode].items[positionInCategory].prefab, position);
    }

    public static int CategoryCode(int itemCode)
    {
        // Integer division drops the position: 417 / 100 * 100 gives 400.
        return itemCode / codeBase * codeBase;
    }

    /// <summary>
    /// Returns the item index of the item based on the prefab name.
    /// </summary>
    /// <param name="prefabName">Name of prefab</param>
    public static int GetItemCode(string prefabName)
    {
        // Walks the categories and returns the first match.
        foreach (KeyValuePair<int, ItemCategory> category in categories)
        {
            int code = category.Value.GetItemCode(prefabName);

            if (code >= 0)
            {
                return code;
            }
        }
        return -1;
    }

    /// <summary>
    /// Returns the item index of the item based on the prefab.
    /// </summary>
    /// <param name="prefab">The prefab to check</param>
    /// <returns>Item index of the prefab</returns>
    public static int GetItemCode(Object prefab)
    {
        foreach (KeyValuePair<int, ItemCategory> category in categories)
        {
            int code = category.Value.GetItemCode(prefab);

            if (code >= 0)
            {
                return code;
            }
        }
        return -1;
    }

    /// <summary>
    /// Returns the ID of the category the item belongs in.
    /// </summary>
    /// <param name="prefab">The prefab to check</param>
    /// <returns>ID of the category</returns>
    public static int GetItemCategory(Object prefab)
    {
        foreach (KeyValuePair<int, ItemCategory> category in categories)
        {
            int code = category.Value.GetItemCode(prefab);

            if (code >= 0)
            {
                return category.Value.code;
            }
        }
        return -1;
    }

    public static Item ProcureRandomItem(Vector3 position)
    {
        // Picks a category by weight first, then an item within it by the item weights.
        float t = Random.value * totalWeight;
        // The result depends on the dictionary's enumeration order, which has to stay consistent
        // with totalWeight.
        foreach (KeyValuePair<int, ItemCategory> category in categories)
        {
            float weight = category.Value.weight;

            if (weight == 0)
            {
                continue;
            }

            if (t < weight)
            {
                // A category whose item weights are all zero gives -1 here, and MakeItem then
                // fails.
                return MakeItem(category.Value.ProcureRandomItemCode(), position);
            }
            else
            {
                t -= weight;
            }
        }
        // Null only when every category weight is zero or rounding leaves t past the end.
        return null;
    }

    public static Item ProcureRandomItem(int categoryId, float minWeight, Vector3 position)
    {
        return MakeItem(ProcureRandomItemCode(categoryId, minWeight), position);
    }

    public static int ProcureRandomItemCode(int categoryId, float minWeight)
    {
        ItemCategory category = categories[categoryId];
        return category.ProcureRandomItemCode(minWeight);
    }

    /// <summary>
    /// Static tables are rebuilt on every Awake, so the latest instance replaces any earlier one.
    /// </summary>
    void Awake()
    {
        instance = this;
        int nrChildren = transform.childCount;
        categories = new Dictionary<int, ItemCategory>();
        totalWeight = 0;
        for (int i = 0; i < nrChildren; i++)
        {
            ItemCategory category = transform.GetChild(i).GetComponent<ItemCategory>();
            totalWeight += category.weight;
            // Two categories with the same code make Add throw.
            categories.Add(category.code, category);
        }

        placedAmulets = new List<int>();
    }

    /// <summary>
    /// Gets an array of all the item IDs of a category.
    /// </summary>
    public static int[] GetIds(int categoryId)
    {
        ItemCategory category = categories[categoryId];
        int[] ids = new int[category.items.Length];
        int i = 0;
        foreach (ItemEntry entry in category.items)
        {
            ids[i++] = entry.itemIndex;
        }
        return ids;
    }

    public static ItemEntry GetEntry(int code)
    {
        // Same split as CategoryCode.
        int categoryCode = (code / codeBase) * codeBase;
        int positionInCategory = code - categoryCode;
        return categories[categoryCode].items[positionInCategory];
    }
}
