using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Invokes localizationChanged once the strings are there and again on every language change, so
/// the texts of its object (an item's title, name, verb…) follow the language.
/// </summary>
public class LocalizationListener : MonoBehaviour {
    public UnityEvent localizationChanged = new UnityEvent();

    void OnEnable() {
        EventManager.StartListeningNoArgs("changed language", LanguageChanged);
    }

    void OnDisable() {
        EventManager.StopListeningNoArgs("changed language", LanguageChanged);
    }

    /// <summary>
    /// Objects made after the strings loaded get their texts here; earlier ones get them with the
    /// "changed language" event.
    /// </summary>
    void Start() {
        if (LocalizationManager.instance != null && LocalizationManager.instance.GetIsReady()) {
            localizationChanged.Invoke();
        }
    }

    void LanguageChanged() {
        localizationChanged.Invoke();
    }
}
