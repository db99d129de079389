using UnityEngine;

/// <summary>
/// A usable item with many uses.
/// </summary>
public class Usable : MonoBehaviour
{
    public AudioClip sound;
    public string verbKey;
    /// <summary>
    /// "use|uses" is the fallback until UpdateText swaps in the localized verb.
    /// </summary>
    public string verb = "use|uses";

    /// <summary>
    /// This expects a LocalizationListener on the object, though nothing here requires one.
    /// </summary>
    void Awake()
    {
        GetComponent<LocalizationListener>().localizationChanged.AddListener(UpdateText);
    }

    /// <summary>
    /// Triggers the use of the item in an action.
    /// </summary>
    public void Use()
    {
        // Queues an action rather than applying the effect right away; the action calls OnUse.
        EventManager.TriggerEventOneArg("new action", GetAction());
    }

    public virtual void OnUse(Actor actor)
    {

    }

    protected virtual IAction GetAction()
    {
        return new UseAction(this);
    }

    public virtual void UpdateText()
    {
        verb = LocalizationManager.instance.GetLocalizedValue(verbKey);
    }
}
