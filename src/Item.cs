/*
 * Item layer over Thing that caches its sprite renderer and keeps its title, description and item
 * name localized. Awake subscribes UpdateText to the required LocalizationListener, so each
 * localization change reloads all three texts from their keys.
 */
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(LocalizationListener))]
public class Item : Thing
{
    /// <summary>
    /// Set by ItemIndex.MakeItem from the prefab's category entry; it is -1 when the prefab is
    /// found in no category.
    /// </summary>
    public int itemIndex;
    public int itemCategory;
    public string itemName;
    public string itemNameKey;

    void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        GetComponent<LocalizationListener>().localizationChanged.AddListener(UpdateText);
    }

    public virtual void UpdateText()
    {
        title = LocalizationManager.instance.GetLocalizedValue(titleKey);
        description = LocalizationManager.instance.GetLocalizedValue(descriptionKey);
        itemName = LocalizationManager.instance.GetLocalizedValue(itemNameKey);
    }
}
