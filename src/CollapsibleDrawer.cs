/*
 * Shows a column of up to Pile.SIZE stackable buttons for a list of things that arrives through
 * the event named by updateEventCode. It copies that payload into its own saved dictionary, so
 * Show can redraw it later. Each redraw rebuilds the button listeners. A click posts a "save
 * event" carrying "show info" data, and a long press posts "explain thing". Transferable items are
 * also hooked to the flick events and given an action from the sibling TransferManager. The drawer
 * hides on "targeting mode" and reappears on "target selected". TransferIfPossible starts a
 * transfer and can leave an index that the next redraw uses to restore selection.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class CollapsibleDrawer : MonoBehaviour {

    /// <summary>
    /// Name of the update event; its payload must hold "things" (List&lt;Thing&gt;), "max things"
    /// (int) and "in control" (bool).
    /// </summary>
    public string updateEventCode;
    public Sprite topIcon;
    public bool keepTopIcon;
    public Text capacityText;
    public TransferManager otherTransferManager;
    public bool isEmpty;
    public List<StackableButton> buttons;
    public UnityEvent onShow;
    public UnityEvent onHide;

    /// <summary>
    /// While true, UpdateContents still stores incoming payloads but skips all drawing, so Show can
    /// catch up later.
    /// </summary>
    public bool isHidden;

    protected Collapser collapser;
    private TransferManager transferManager;
    protected UnityEvent flickRight;
    protected UnityEvent flickLeft;
    /// <summary>
    /// Master switch set by SetAllButtonsInteractive; redraws and ToggleButtons combine their own
    /// value with it.
    /// </summary>
    private bool buttonsEnabled;
    protected List<Thing> things;
    protected Thing currentThing;
    protected StackableButton currentButton;
    private ColumnNavigator columnNavigator;
    /// <summary>
    /// -1 means no pending selection; otherwise this button index is reselected after the next
    /// redraw.
    /// </summary>
    private int selectedButtonIndex;
    /// <summary>
    /// Holds the last payload as the drawer's own copy; Show passes this exact object back to
    /// UpdateContents, which recognises it by reference.
    /// </summary>
    protected Dictionary<string, object> savedDict;
    protected List<Thing> savedThings;

    public virtual void Awake() {
        buttons = new List<StackableButton>();
        transferManager = GetComponent<TransferManager>();
        collapser = GetComponent<Collapser>();
        collapser.collapsed.AddListener(() => ToggleButtons(false));
        collapser.unfolded.AddListener(() => ToggleButtons(true));
        flickRight = new UnityEvent();
        flickLeft = new UnityEvent();
        buttonsEnabled = true;
        // The first Pile.SIZE children must each carry a StackableButton; all of them start
        // inactive until the first redraw.
        for (int i = 0; i < Pile.SIZE; i++) {
            currentButton = transform.GetChild(i).GetComponent<StackableButton>();
            // Ending or releasing a long press posts "explain zilch", so any explanation opened by
            // the long press is replaced.
            currentButton.longPress.onExit.AddListener(() => EventManager.TriggerEventNoArgs("explain zilch"));
            currentButton.longPress.onRelease.AddListener(() => EventManager.TriggerEventNoArgs("explain zilch"));
            buttons.Add(currentButton);
            currentButton.gameObject.SetActive(false);
        }
        columnNavigator = GetComponent<ColumnNavigator>();
        selectedButtonIndex = -1;
        savedThings = new List<Thing>();
        // The saved payload starts empty with capacity Pile.SIZE and in control, so a Show before
        // any update draws an empty drawer.
        savedDict = new Dictionary<string, object>{{"things", savedThings}, {"max things", Pile.SIZE}, {"in control", true}};
    }

    private void OnEnable() {
        EventManager.StartListening(updateEventCode, UpdateContents);
        EventManager.StartListeningNoArgs("item consumed by level", ItemConsumedByLevelListener);
        EventManager.StartListening("target selected", TargetSelectedListener);
        EventManager.StartListening("targeting mode", TargetingModeListener);
    }

    private void OnDisable() {
        EventManager.StopListening(updateEventCode, UpdateContents);
        EventManager.StopListeningNoArgs("item consumed by level", ItemConsumedByLevelListener);
        EventManager.StopListening("target selected", TargetSelectedListener);
        EventManager.StopListening("targeting mode", TargetingModeListener);
    }

    private void TargetSelectedListener(Dictionary<string, object> args) {
        Show();
    }

    private void TargetingModeListener(Dictionary<string, object> args) {
        Hide();
    }

    public void Hide() {
        foreach (StackableButton button in buttons) {
            button.gameObject.SetActive(false);
        }
        onHide.Invoke();
        isHidden = true;
    }

    public void Show() {
        // Clearing the flag first matters, because UpdateContents returns early while the drawer
        // is hidden.
        isHidden = false;
        // If currentThings is somehow out of date
        UpdateContents(savedDict);
        onShow.Invoke();
    }

    public void FlickRight() {
        flickRight.Invoke();
    }

    public void FlickLeft() {
        flickLeft.Invoke();
    }

    private void ItemConsumedByLevelListener() {
        // A pending selection is dropped when the level consumes an item, and focus is cleared and
        // toggled on the navigator.
        if (selectedButtonIndex >= 0) {
            selectedButtonIndex = -1;
            EventManager.TriggerEventNoArgs("clear focused");
            columnNavigator.ToggleFocus();
        }
    }

    protected virtual void UpdateContents(Dictionary<string, object> dict) {
        // An outside payload is copied so that later changes to the caller's list do not alter the
        // drawer. When Show passes savedDict, the copy is skipped, since clearing savedThings
        // would empty the very list being read.
        if (savedDict != dict) {
            savedThings.Clear();
            foreach (Thing thing in (List<Thing>)dict["things"]) {
                savedThings.Add(thing);
            }
            savedDict["max things"] = dict["max things"];
            savedDict["in control"] = dict["in control"];
        }
        if (isHidden) return;
        // Flick listeners are added again below for each transferable button, so the old set must
        // go first.
        flickRight.RemoveAllListeners();
        flickLeft.RemoveAllListeners();
        things = savedThings;
        int maxThings = (int)dict["max things"];
        bool inControl = (bool)dict["in control"];
        // Stops pending Invoke calls on each button and drops click and long-press listeners from
        // the previous redraw.
        foreach (StackableButton button in buttons) {
            button.CancelInvoke();
            button.longPress.onClick.RemoveAllListeners();
            button.longPress.onLongPress.RemoveAllListeners();
        }
        isEmpty = (things.Count == 0);
        // With nothing to show, only the top button can stay visible (if keepTopIcon), with a
        // blackened icon; no button is transferable.
        if (isEmpty) {
            currentButton = buttons[0];
            currentButton.gameObject.SetActive(keepTopIcon);
            currentButton.transfer.transferable = false;
            currentButton.icon.color = Color.black;
            for (int i = 1; i < buttons.Count; i++) {
                currentButton = buttons[i];
                currentButton.transfer.transferable = false;
                currentButton.gameObject.SetActive(false);
            }
        } else {
            int j = 0;
            buttons[j].icon.color = Color.white;
            // Walks the list from the end, so the last thing lands on buttons[0]; e.g. things
            // [A,B,C] give buttons 0,1,2 showing C,B,A. Null things or things without a sprite
            // renderer use no button, so j only counts drawn things.
            for (int i = things.Count - 1; i >= 0; i--) {
                // These loop-body locals shadow the fields, so each lambda below captures its own
                // thing and button, not the last one drawn.
                Thing currentThing = things[i];
                if (currentThing == null || currentThing.spriteRenderer == null) {
                    continue;
                }
                StackableButton currentButton = buttons[j++];
                currentButton.gameObject.SetActive(true);
                currentButton.button.interactable = buttonsEnabled;
                currentButton.icon.sprite = currentThing.spriteRenderer.sprite;
                // Only things with a Takable component can move; for those, the thing is cast to
                // Item and given this drawer's manager's action.
                currentButton.transfer.transferable = currentThing.GetComponent<Takable>() != null;
                if (currentButton.transfer.transferable) {
                    currentButton.transfer.action = transferManager.TransferAction((Item)currentThing);
                    flickRight.AddListener(currentButton.flickSubscriber.InvokeFlickRight);
                    flickLeft.AddListener(currentButton.flickSubscriber.InvokeFlickLeft);
                }
                // The info payload marks transfer as possible only when this button is
                // transferable and the other drawer's manager currently accepts items.
                currentButton.longPress.onClick.AddListener(() => {
                    EventManager.TriggerEvent("save event", new Dictionary<string, object>{{"event code", "show info"},
                    {"thing", currentThing}, {"is transfer possible", currentButton.transfer.transferable &&
                    otherTransferManager.transferAvailable}, {"transfer action", currentButton.transfer.action},
                    {"in control", inControl}});
                });
                currentButton.longPress.onLongPress.AddListener(() => {
                    EventManager.TriggerEvent("explain thing", new Dictionary<string, object>{{"icon", currentButton.icon.sprite},
                        {"title", currentThing.title}, {"description", currentThing.description}
                    });
                });
            }
            // Buttons past the last drawn thing are hidden and made non-transferable, so stale
            // buttons from a longer list disappear.
            for (int i = j; i < buttons.Count; i++) {
                buttons[i].transfer.transferable = false;
                buttons[i].gameObject.SetActive(false);
            }
        }
        // The drawer accepts incoming items only when in control and below capacity; e.g. 3 things
        // with max 4 gives true, 4 of 4 gives false.
        transferManager.transferAvailable = (inControl && (things.Count < maxThings));
        collapser.Refresh();
        if (capacityText != null) {
            // Shows the fill level, e.g. "3/4".
            capacityText.text = things.Count + "/" + maxThings;
        }
        // Selection is restored only when this column is the navigator's current one; the pending
        // index is then cleared.
        if (selectedButtonIndex >= 0 && columnNavigator.IsCurrent()) {
            columnNavigator.SelectChild(selectedButtonIndex);
            selectedButtonIndex = -1;
        }
    }

    /// <summary>
    /// Runs on collapse and unfold, and changes the first activeChildren-1 buttons, leaving the
    /// last active one alone; e.g. 3 active changes buttons 0 and 1. Redraws keep active buttons
    /// contiguous from index 0, which this relies on. With fewer than two active buttons, nothing
    /// changes.
    /// </summary>
    public void ToggleButtons(bool on) {
        int activeChildren = ActiveChildren();
        if (activeChildren < 2) return;
        for (int i = 0; i < activeChildren - 1; i++) {
            buttons[i].button.interactable = on && buttonsEnabled;
        }
    }

    public void SetAllButtonsInteractive(bool on) {
        buttonsEnabled = on;
        // Also switches the column navigator, so keyboard or pad navigation stops along with
        // clicks.
        columnNavigator.enabled = on;
        for (int i = 0; i < buttons.Count; i++) {
            buttons[i].button.interactable = on;
        }
    }

    public bool TransferIfPossible() {
        // Returns true once a transfer has been commenced; ItemTransfer.Commence may still return
        // early if one is already running.
        if (isHidden) return false;
        if (InputRuler.instance.state == InputRuler.STATE_INVENTORY) {
            if (!columnNavigator.IsCurrent()) return false;
            selectedButtonIndex = columnNavigator.GetSelectedIndex();
            currentButton = buttons[selectedButtonIndex];
            if (currentButton.transfer.transferable) {
                // Selection is moved one button up for the next redraw; e.g. selecting index 2
                // later reselects 1. Selecting index 0 leaves -1, so nothing is reselected.
                selectedButtonIndex--;
                currentButton.transfer.Commence();
                return true;
            } else {
                selectedButtonIndex = -1;
            }
        } else {
            // Outside the inventory state, only the highest-index active button is considered,
            // which holds the first thing in the list; if it cannot transfer, no other button is
            // tried.
            for (int i = buttons.Count - 1; i >= 0; i--) {
                currentButton = buttons[i];
                if (currentButton.gameObject.activeSelf) {
                    if (currentButton.transfer.transferable) {
                        currentButton.transfer.Commence();
                        return true;
                    } else {
                        return false;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Counts buttons whose own active flag is set, ignoring parent activity.
    /// </summary>
    private int ActiveChildren() {
        int result = 0;
        for (int i = 0; i < buttons.Count; i++) {
            if (buttons[i].gameObject.activeSelf) result++;
        }
        return result;
    }
}
