/*
 * Shows or hides a unit's sprite, minimap symbol and decor sprite from its field-of-view state and
 * three visibility flags, and tells sibling components through an OnVisibilityChanged message.
 * Static flags widen what the minimap shows. The minimap renderer is supplied from outside through
 * UpdateMinimapSymbol and must be set before either update method runs.
 */
using UnityEngine;

public class Visibility : MonoBehaviour {

    public bool visible;
    public bool inFov;
    public bool puppetGraphicsVisible;
    public bool unitGraphicsVisible;
    public bool playerVisible {
        get {
            // True when the unit is visible and in the field of view, and always true for the
            // player.
            return (inFov && visible) || actor.brain.IsPlayer();
        }
        set {

        }
    }

    public static bool omniscience = false;
    public static bool stairscience = false;
    SpriteRenderer spriteRenderer;
    SpriteRenderer minimapSymbolSpriteRenderer;
    Actor actor;

    void Awake() {
        visible = puppetGraphicsVisible = unitGraphicsVisible = true;
        spriteRenderer = GetComponentInChildren<SpriteRenderer>();
        actor = GetComponent<Actor>();
    }

    public void OnFovUpdate(bool inFov) {
        this.inFov = inFov;

        spriteRenderer.enabled = puppetGraphicsVisible && inFov;

        // The minimap symbol shows under omniscience, when the sprite shows, for HITODAMA_ID units
        // under stairscience, or for the player.
        minimapSymbolSpriteRenderer.enabled = omniscience ||
                                              ((puppetGraphicsVisible && inFov) ||
                                              (stairscience && actor.yokaiIndex == YokaiIndex.HITODAMA_ID) || actor.brain.IsPlayer());

        if (actor.decor != null) {
            // Decor appears in view unless the unit is invisible; the player always sees its own
            // decor.
            actor.decor.spriteRenderer.enabled = inFov && (!actor.status.isInvisible || actor.brain.IsPlayer());
        }

        // DontRequireReceiver means nothing fails when no component handles the message.
        SendMessage("OnVisibilityChanged", (unitGraphicsVisible && inFov), SendMessageOptions.DontRequireReceiver);
    }

    public void SetVisibility(bool visible, bool puppetGraphicsVisible, bool unitGraphicsVisible) {
        this.visible = visible;
        this.puppetGraphicsVisible = puppetGraphicsVisible;
        this.unitGraphicsVisible = unitGraphicsVisible;

        // Renderers are refreshed only while in view; out of view only the decor is hidden.
        if (inFov) {
            spriteRenderer.enabled = puppetGraphicsVisible && inFov;
            minimapSymbolSpriteRenderer.enabled = omniscience || (puppetGraphicsVisible && inFov) || actor.brain.IsPlayer();
            if (actor.decor != null) {
                actor.decor.spriteRenderer.enabled = !actor.status.isInvisible || actor.brain.IsPlayer();
            }

            SendMessage("OnVisibilityChanged", (unitGraphicsVisible && inFov), SendMessageOptions.DontRequireReceiver);
        } else if (actor.decor != null) {
            actor.decor.spriteRenderer.enabled = false;
        }
    }

    public void UpdateMinimapSymbol(SpriteRenderer minimapSymbolSpriteRenderer) {
        this.minimapSymbolSpriteRenderer = minimapSymbolSpriteRenderer;
    }

    public void UpdateMinimapSymbolColor() {
        var team = actor.brain.GetTeam();
        // A non-player with no faction uses the neutral colour, while the player keeps the colour
        // stored for NONE.
        if (team == (int)Faction.NONE && !actor.brain.IsPlayer()) {
            team = (int)Faction.NEUTRAL;
        }
        minimapSymbolSpriteRenderer.color = Constants.FACTIONS_MINIMAP_COLOURS[team];
    }
}
