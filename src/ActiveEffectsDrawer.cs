using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows a monster's status effect icons over it. The player has none, since the HUD lists the
/// player's effects.
/// </summary>
public class ActiveEffectsDrawer : MonoBehaviour {
    public SpriteRenderer[] icons;

    private bool visible = true;

    void Start() {
        GetComponent<ActiveEffects>().changedEvent.AddListener(Draw);
    }

    /// <summary>
    /// Icons take the sprites of the first effects, one each; the rest of the icons are cleared.
    /// </summary>
    private void Draw(List<StatusEffect> effects) {
        for (int i = 0; i < icons.Length; i++) {
            if (i < effects.Count) {
                icons[i].sprite = effects[i].GetComponent<SpriteRenderer>().sprite;
                icons[i].enabled = visible;
            } else {
                icons[i].sprite = null;
                icons[i].enabled = false;
            }
        }
    }

    public void OnVisibilityChanged(bool visible) {
        this.visible = visible;
        Draw(GetComponent<ActiveEffects>().GetStatusEffects());
    }

    /// <summary>
    /// Clears the icons, as when the monster is about to become the player.
    /// </summary>
    public void ReturnToNormal() {
        Draw(new List<StatusEffect>());
    }

    /// <summary>
    /// The player's body loses this component, and its icons must stop following the effects.
    /// </summary>
    void OnDestroy() {
        GetComponent<ActiveEffects>().changedEvent.RemoveListener(Draw);
    }
}
