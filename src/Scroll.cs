/*
 * Scroll item that saves both its resolved title and description and its scroll index with its
 * description key. On load, a positive index restores the description key and re-localizes the
 * texts with a numbered title. Otherwise the saved title and description come back as stored text.
 */
using System.Collections.Generic;
using UnityEngine;

public class Scroll : Item, IPersistent
{
    private static string TITLE_KEY = "thing_title";
    private static string DESCRIPTION_KEY = "thing_description";
    private static string INDEX_KEY = "scroll_index";
    private static string DESCRIPTION_KEY_KEY = "scroll_description_key";

    public int scrollIndex;

    public void SaveToDictionary(Dictionary<string, object> dictionary)
	{
        dictionary.Add(TITLE_KEY, title);
        dictionary.Add(DESCRIPTION_KEY, description);
        dictionary.Add(INDEX_KEY, scrollIndex);
        dictionary.Add(DESCRIPTION_KEY_KEY, descriptionKey);
    }

    public void LoadFromDictionary(Dictionary<string, object> dictionary)
    {
        Thing thing = GetComponent<Thing>();

        if (dictionary.ContainsKey(INDEX_KEY))
        {
            scrollIndex = (int)dictionary[INDEX_KEY];

            // A missing or zero index falls through to the saved plain texts, and scrollIndex is
            // reset to 0 so that UpdateText leaves those texts untouched.
            if (scrollIndex > 0)
            {
                descriptionKey = (string)dictionary[DESCRIPTION_KEY_KEY];
                UpdateText();
                return;
            }
        }

        scrollIndex = 0;
        thing.title = (string)dictionary[TITLE_KEY];
        thing.description = (string)dictionary[DESCRIPTION_KEY];
    }

    public override void UpdateText()
    {
        // For index 0, nothing is re-localized, so texts loaded from the save survive a language
        // change.
        if (scrollIndex > 0)
        {
            // A localized title of "Scroll" with index 3 becomes "Scroll #3".
            title = LocalizationManager.instance.GetLocalizedValue(titleKey) + " #" + scrollIndex;
            description = LocalizationManager.instance.GetLocalizedValue(descriptionKey);
            itemName = LocalizationManager.instance.GetLocalizedValue(itemNameKey);
        }
    }
}
