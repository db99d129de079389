/*
 * A CollapsibleDrawer variant whose buttons never transfer or flick. Awake destroys each button's
 * Flick component. UpdateContents draws the things with transferable forced to false. A click
 * calls the thing's Usable.Use when it has one. Unlike the base redraw, it does not set capacity
 * text, transfer availability, long-press explanations or selection restore.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class StaticDrawer : CollapsibleDrawer {

    public override void Awake() {
        base.Awake();
        foreach (StackableButton button in buttons) {
            Destroy(button.GetComponent<Flick>());
        }
    }

    protected override void UpdateContents(Dictionary<string, object> dict) {
        // Only "things" is copied; "max things" and "in control" in savedDict keep their earlier
        // values.
        if (savedDict != dict) {
            savedThings.Clear();
            foreach (Thing thing in (List<Thing>)dict["things"]) {
                savedThings.Add(thing);
            }
        }
        if (isHidden) return;
        flickRight.RemoveAllListeners();
        flickLeft.RemoveAllListeners();
        things = savedThings;
        isEmpty = (things.Count == 0);
        if (isEmpty) {
            currentButton = buttons[0];
            currentButton.gameObject.SetActive(keepTopIcon);
            currentButton.icon.color = Color.black;
            // The top button may stay visible on an empty drawer, so its old click listener is
            // removed to stop it using a departed thing.
            currentButton.longPress.onClick.RemoveAllListeners();
            for (int i = 1; i < buttons.Count; i++) {
                currentButton = buttons[i];
                currentButton.gameObject.SetActive(false);
            }
        } else {
            int j = 0;
            buttons[j].icon.color = Color.white;
            for (int i = things.Count - 1; i >= 0; i--) {
                // Things beyond the number of buttons are skipped rather than drawn.
                if (j >= buttons.Count) continue;
                currentThing = things[i];
                if (currentThing == null || currentThing.spriteRenderer == null) {
                    continue;
                }
                currentButton = buttons[j++];
                currentButton.gameObject.SetActive(true);
                currentButton.icon.sprite = currentThing.spriteRenderer.sprite;
                currentButton.transfer.transferable = false;
                currentButton.thing = currentThing;
                currentButton.longPress.onClick.RemoveAllListeners();
                // Held in a loop-body local, so each click listener uses its own Usable even
                // though currentThing and currentButton are shared fields.
                Usable usable = currentThing.GetComponent<Usable>();
                
                if (usable != null) {
                    currentButton.longPress.onClick.AddListener(() => {
                        usable.Use();
                    });
                }
            }
            for (int i = j; i < buttons.Count; i++) {
                buttons[i].gameObject.SetActive(false);
            }
        }
        collapser.Refresh();
    }
}
