using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the strings of the chosen language, read from Resources/Localization/&lt;language&gt;.txt
/// over those of en.txt, so a key that a language lacks keeps its English text:
/// one "key = value" line each, the value being all after "= " with "\n" for a line break; blank
/// lines and lines starting with '#' are skipped. Lives through scene loads; "changed language"
/// fires after every load.
/// </summary>
public class LocalizationManager : MonoBehaviour {
    // Language codes, stored in Persistence.language; each is also its file's name.
    public const string ENGLISH = "en";
    public const string JAPANESE = "ja";
    public const string RUSSIAN = "ru";

    public static LocalizationManager instance;

    private Dictionary<string, string> localizedText;
    private bool isReady;

    void Awake() {
        if (instance == null) {
            instance = this;
        } else if (instance != this) {
            Destroy(gameObject);
            return;
        }
        DontDestroyOnLoad(gameObject);
        ReloadLanguage(Persistence.language, null);
    }

    // Fired again once every object of the first scene has subscribed (the yokai roster's names).
    void Start() {
        EventManager.TriggerEventNoArgs("changed language");
    }

    public void ReloadLanguage(string language, System.Action onDone) {
        isReady = false;
        localizedText = new Dictionary<string, string>();
        Read(ENGLISH);
        if (language != ENGLISH) {
            Read(language);
        }
        isReady = true;
        EventManager.TriggerEventNoArgs("changed language");
        if (onDone != null) {
            onDone();
        }
    }

    private void Read(string language) {
        TextAsset file = Resources.Load<TextAsset>("Localization/" + language);
        foreach (string line in file.text.Split('\n')) {
            string entry = line.TrimEnd('\r');
            int separator = entry.IndexOf('=');
            if (entry.Length == 0 || entry[0] == '#' || separator < 0) {
                continue;
            }
            // The value keeps its trailing spaces: labels such as "Lv. " are followed by a number.
            string value = entry.Substring(separator + 1);
            if (value.StartsWith(" ")) {
                value = value.Substring(1);
            }
            localizedText[entry.Substring(0, separator).Trim()] = value.Replace("\\n", "\n");
        }
    }

    /// <summary>
    /// A key with no text comes back as it is, so a missing string shows on screen.
    /// </summary>
    public string GetLocalizedValue(string key) {
        string value;
        if (key != null && localizedText.TryGetValue(key, out value)) {
            return value;
        }
        return key;
    }

    public bool GetIsReady() {
        return isReady;
    }
}
