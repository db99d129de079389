/*
 * Shows details for a thing when "show info" arrives, but only in the default input state, with no
 * menu open, and while the panel is hidden. The panel counts as hidden while invisibleTopHat.isOn
 * is true. Opening it switches InputRuler to STATE_MENUS and turns off Rewired's System map
 * category. The Use button calls the thing's Usable, and the transfer button posts "unblock input"
 * with the stored transfer action. When the hat finishes hiding, the System maps come back on. If
 * focus should return, the input state goes back to default and any refocus action received
 * through "refocus" is run once.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using Rewired;

public class InfoPanel : MonoBehaviour
{
    public Image icon;
    public Text title;
    public CostPanel costPanel;
    public Text description;
    public Button useButton;
    public Button transferButton;
    public Button cancelButton;
    public UnityEvent showedInfo;
    public UnityEvent hidInfo;
    public RectTransform content;
    
    private InvisibleTopHat invisibleTopHat;
    private Usable usable;
    private IAction transferAction;
    private CanvasGroup canvasGroup;
    private Player player;
    /// <summary>
    /// Set by "refocus" and run once when the panel hides with focus returned; dropped when the
    /// item is used or consumed by the level.
    /// </summary>
    private UnityAction refocusAction;
    /// <summary>
    /// Chosen by whichever hide entry point ran last, and read later by OnHidListener when the hide
    /// completes.
    /// </summary>
    private bool shouldReturnFocus;
    private bool blockedByMenu;

    private void OnEnable()
    {
        EventManager.StartListening("show info", ShowInfo);
        EventManager.StartListeningOneArg("hide info", HideInfoListener);
        EventManager.StartListeningNoArgs("changed language", HideInfoListener);
        EventManager.StartListeningNoArgs("item consumed by level", ItemConsumedByLevelListener);
        EventManager.StartListeningOneArg("refocus", RefocusListener);
        EventManager.StartListeningNoArgs("menu on", MenuOnListener);
        EventManager.StartListeningNoArgs("menu off", MenuOffListener);
        // Reset on each enable, so the panel starts unblocked even if a "menu off" event was
        // missed while disabled.
        blockedByMenu = false;
    }

    private void OnDisable()
    {
        EventManager.StopListening("show info", ShowInfo);
        EventManager.StopListeningOneArg("hide info", HideInfoListener);
        EventManager.StopListeningNoArgs("changed language", HideInfoListener);
        EventManager.StopListeningNoArgs("item consumed by level", ItemConsumedByLevelListener);
        EventManager.StopListeningOneArg("refocus", RefocusListener);
        EventManager.StopListeningNoArgs("menu on", MenuOnListener);
        EventManager.StopListeningNoArgs("menu off", MenuOffListener);
    }

    private void MenuOnListener() {
        blockedByMenu = true;
    }

    private void MenuOffListener() {
        blockedByMenu = false;
    }

    void Awake()
    {
        invisibleTopHat = GetComponent<InvisibleTopHat>();
        // OnHidListener runs when the hat's hide completes, not when HideInfo is called.
        invisibleTopHat.onHide.AddListener(new UnityAction(OnHidListener));
        useButton.onClick.AddListener(() => {
            usable.Use();
            // After Use, the button and raycasts are disabled so the item cannot be used twice,
            // and the pending refocus is dropped.
            useButton.interactable = false;
            canvasGroup.blocksRaycasts = false;
            if (refocusAction != null) {
                refocusAction = null;
            }
        });
        // Sends the same "unblock input" event that ItemTransfer posts at the end of its slide,
        // carrying the stored action.
        transferButton.onClick.AddListener(() => EventManager.TriggerEventOneArg("unblock input", transferAction));
        canvasGroup = GetComponent<CanvasGroup>();
        player = ReInput.players.GetPlayer(0);
    }

    // If current option is deleted due to certain actions
    private void ItemConsumedByLevelListener() {
        if (refocusAction != null) {
            refocusAction = null;
        }
    }

    private void ShowInfo(Dictionary<string, object> dict)
    {
        // Requests that arrive outside the default state, while the panel is already shown, or
        // during a menu are ignored without any reply.
        if (InputRuler.instance.state != InputRuler.STATE_DEFAULT || !invisibleTopHat.isOn || blockedByMenu) return;
        transform.SetAsLastSibling();
        canvasGroup.interactable = true;
        canvasGroup.blocksRaycasts = true;
        Thing thing = (Thing)dict["thing"];
        icon.sprite = thing.spriteRenderer.sprite;
        title.text = thing.title;
        description.text = thing.description;
        // Content is moved back to the top each time, so a long previous description does not
        // leave the new one scrolled down.
        content.localPosition = Vector3.zero;
        invisibleTopHat.TransitionOff(null);
        // Selection is cleared and then given to the first shown option: Use if the thing is
        // usable, otherwise transfer if an action exists, otherwise Cancel.
        EventSystem.current.SetSelectedGameObject(null);
        // The mere presence of "examine" hides all three buttons, and then the payload needs only
        // "thing".
        if (dict.ContainsKey("examine")) {
            useButton.gameObject.SetActive(false);
            transferButton.gameObject.SetActive(false);
            cancelButton.gameObject.SetActive(false);
        } else {
            cancelButton.gameObject.SetActive(true);
            usable = thing.GetComponent<Usable>();
            if (usable == null) {
                useButton.gameObject.SetActive(false);
            } else {
                useButton.gameObject.SetActive(true);
                // The Use button stays visible but cannot be pressed when the player is not in
                // control.
                useButton.interactable = (bool)dict["in control"];
                // Takes the text before the first '|' in upper case; e.g. a verb "eat|eats" shows
                // "EAT".
                string verb = usable.verb.Split('|')[0].ToUpper();
                useButton.GetComponentInChildren<Text>().text = verb;
                EventSystem.current.SetSelectedGameObject(useButton.gameObject);
            }
            transferAction = (IAction)dict["transfer action"];
            if (transferAction == null) {
                transferButton.gameObject.SetActive(false);
                if (usable == null) {
                    EventSystem.current.SetSelectedGameObject(cancelButton.gameObject);
                }
            } else {
                // The exact action type picks the label, so only DropAction shows the drop text;
                // any other action shows the get text.
                if (transferAction.GetType() == typeof(DropAction)) {
                    transferButton.GetComponentInChildren<Text>().text = LocalizationManager.instance.GetLocalizedValue("drop_label");
                } else {
                    transferButton.GetComponentInChildren<Text>().text = LocalizationManager.instance.GetLocalizedValue("get_label");
                }
                if ((bool)dict["is transfer possible"])
                {
                    transferButton.interactable = true;
                }
                else
                {
                    transferButton.interactable = false;
                }
                transferButton.gameObject.SetActive(true);
                if (usable == null) {
                    EventSystem.current.SetSelectedGameObject(transferButton.gameObject);
                }
            }
        }
        showedInfo.Invoke();
        InputRuler.instance.state = InputRuler.STATE_MENUS;
        player.controllers.maps.SetMapsEnabled(false, RewiredConsts.Category.System);
    }

    /// <summary>
    /// Handler for "hide info"; its argument must be a bool telling whether focus returns after
    /// hiding.
    /// </summary>
    public void HideInfoListener(object shouldReturnFocusObject) {
        shouldReturnFocus = (bool)shouldReturnFocusObject;
        HideInfo();
    }

    public void HideAndReturnFocus() {
        shouldReturnFocus = true;
        HideInfo();
    }

    /// <summary>
    /// Handler for "changed language"; it hides the panel without returning focus or changing the
    /// input state.
    /// </summary>
    private void HideInfoListener() {
        shouldReturnFocus = false;
        HideInfo();
    }

    private void HideInfo() {
        // Acts only while the panel is shown; hidInfo fires at once, while OnHidListener runs
        // later from the hat's onHide.
        if (!invisibleTopHat.isOn) {
            invisibleTopHat.TransitionOn();
            hidInfo.Invoke();
        }
    }

    private void OnHidListener() {
        // The input state goes back to default only when focus returns; otherwise it stays as it
        // was. The System maps are re-enabled in every case.
        if (shouldReturnFocus) {
            shouldReturnFocus = false;
            InputRuler.instance.state = InputRuler.STATE_DEFAULT;
            if (refocusAction != null) {
                refocusAction.Invoke();
                refocusAction = null;
            }
        }
        player.controllers.maps.SetMapsEnabled(true, RewiredConsts.Category.System);
    }

    private void RefocusListener(object refocusActionObject) {
        refocusAction = (UnityAction)refocusActionObject;
    }
}
