/*
 * Drives the in-game HUD: it fades a CanvasGroup in and out on events, reads player 0's Rewired
 * input each frame, and turns button presses and UI requests into EventManager events. Requests
 * such as opening the menu are stored through SaveEventListener and triggered later in Update,
 * with a 0.1 s guard against repeats. UiChangeListener picks which side's drawers and panels are
 * live from Persistence.dpad. Update relies on it having run, through Reveal or "ui change",
 * before Update touches those drawers. Actions queued by input or by the "new action" event go out
 * as one "step game" event at the end of Update.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Rewired;
using UnityEngine.Events;

public class UI : MonoBehaviour {

    public GameObject menu;
    // Updating on dpad change.
    public CollapsibleDrawer inventoryDrawerLeft;
    public CollapsibleDrawer inventoryDrawerRight;
    public CollapsibleDrawer interactionDrawerLeft;
    public CollapsibleDrawer interactionDrawerRight;
    public Cancelling stationaryDrawerLeft;
    public Cancelling stationaryDrawerRight;
    public Cancelling movingAroundDrawerLeft;
    public Cancelling movingAroundDrawerRight;
    public float fadeInTime;
    public int fadeInSteps;
    public GameObject actionsPanelLeft;
    public GameObject actionsPanelRight;
    public Targeting targetingDrawerLeft;
    public Targeting targetingDrawerRight;
    public InvisibleTopHat infoPanelLeft;
    public InvisibleTopHat infoPanelRight;
    public Button saveAndExitButton;
    public Button quitButton;
    public Button finishTutorialButton;
    public DisablerHat optionsDisablerHat;
    public DisablerHat menuPanelDisablerHat;
    public GameObject inputHintLeft;
    public GameObject inputHintRight;
    public DisablerHat quitConfirmationDialogue;

    // Active drawer.
    private CollapsibleDrawer inventoryDrawer;
    private CollapsibleDrawer interactionDrawer;
    private Cancelling stationaryDrawer;
    private Targeting targetingDrawer;
    private Cancelling movingAroundDrawer;
    // For handling orders from UI.
    private IAction nextAction;
    [HideInInspector]
    public float timePile;
    private CanvasGroup canvasGroup;
    // Input.
    private Player player;
    /// <summary>
    /// The event name and arguments waiting for Update to trigger; only the last one saved before
    /// that Update survives.
    /// </summary>
    private string savedEventCode;
    private Dictionary<string, object> savedEvent;
    // Block double-saves.
    private bool isSaving;
    // Blocking double-actions.
    private bool blocked;

    private void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();
        // The HUD stays hidden until "ui reveal". blocksRaycasts, which FadeIn sets only at its
        // end, also gates all input handling in Update.
        canvasGroup.alpha = 0.0f;
        player = ReInput.players.GetPlayer(0);
        optionsDisablerHat.onHide.AddListener( () => { menuPanelDisablerHat.Toggle(); } );
    }

    private void Reveal()
    {
        StartCoroutine( FadeIn() );
        // Selects the active drawers now, so they are set before FadeIn enables raycasts and
        // Update starts using them.
        UiChangeListener();
    }

    private void Conceal()
    {
        StartCoroutine( FadeOut() );
    }

    private void TutorialMenu()
    {
        saveAndExitButton.gameObject.SetActive( false );
        quitButton.gameObject.SetActive( false );
        finishTutorialButton.gameObject.SetActive( true );
    }

    private IEnumerator FadeIn()
    {
        // Example: fadeInTime 0.5 and fadeInSteps 5 give alpha 0.2, 0.4 and so on up to 1.0 at 0.1
        // s intervals; raycasts are enabled only after the last wait, so input stays off during
        // the fade.
        float timeStep = fadeInTime / fadeInSteps;
        for ( int step = 1; step <= fadeInSteps; ++step )
        {
            canvasGroup.alpha = (float)step / (float)fadeInSteps;
            yield return new WaitForSeconds( timeStep );
        }
        canvasGroup.blocksRaycasts = true;
    }

    private IEnumerator FadeOut()
    {
        // Raycasts, and with them Update's input handling, are cut before any alpha change; the
        // same time and step count as the fade-in are used.
        canvasGroup.blocksRaycasts = false;
        float timeStep = fadeInTime / fadeInSteps;
        for ( int step = 1; step <= fadeInSteps; ++step )
        {
            canvasGroup.alpha = 1 - (float)step / (float)fadeInSteps;
            yield return new WaitForSeconds( timeStep );
        }
    }

    public void HandleInput( string action )
    {
        // Once save-and-quit starts, every request here is ignored; nothing in this class clears
        // isSaving.
        if ( isSaving ) { return; }
        switch ( action )
        {
            case "showMenu":
            {
                // Opening the menu goes through the saved-event path, so Update triggers it under
                // the same 0.1 s repeat guard as other saved events.
                Dictionary<string, object> dictionary = EventManager.GetPooledDictionary();
                dictionary.Add( "event code", "show menu" );
                SaveEventListener( dictionary );
                break;
            }
            case "showPowers":
            {
                EventManager.TriggerEventNoArgs( "show powers" );
                break;
            }
            case "save&quit":
            {
                // Acts only while the quit confirmation dialogue is on.
                if ( !quitConfirmationDialogue.isOn ) { return; }
                isSaving = true;
                EventManager.TriggerEventNoArgs( "save & quit" );
                break;
            }
            case "quit":
            {
                quitConfirmationDialogue.GetComponent<DisablerHat>().Toggle(quitButton.gameObject);
                GetComponent<FocusOnObject>().ClearCurrentlySelected();
                break;
            }
            case "give up":
            {
                menu.SetActive( false );
                // Ends the run through the "last comment" event with the localized give-up text;
                // level and game over are passed as empty strings.
                string eventType = "last comment";
                Dictionary<string, object> eventArgs = new Dictionary<string, object>();
                eventArgs.Add( "comment", LocalizationManager.instance.GetLocalizedValue( "gave_up_label" ) );
                eventArgs.Add( "level", string.Empty );
                eventArgs.Add( "game over", string.Empty );
                EventManager.TriggerEvent( eventType, eventArgs );
                break;
            }
        }
    }

    // Input.
    public static int[] CODES = { RewiredConsts.Action.Ability1, RewiredConsts.Action.Ability2, RewiredConsts.Action.Ability3, RewiredConsts.Action.Ability4, RewiredConsts.Action.Ability5 };
    private void Update()
    {
        // Input is read only while raycasts are on, which FadeIn and FadeOut tie to the HUD being
        // fully shown.
        if ( !canvasGroup.blocksRaycasts ) { return; }
        // The else-if chain handles at most one input per frame, in priority order: use, get,
        // drop, open inventory, close inventory, a pending saved event, then abilities.
        if ( player.GetButtonDown( RewiredConsts.Action.Use ) && InputRuler.instance.IsActionAllowed( RewiredConsts.Action.Use ) )
        {
            EventManager.TriggerEventNoArgs( "use action" );
        }
        else if ( player.GetButtonDown( RewiredConsts.Action.Get ) && InputRuler.instance.IsActionAllowed( RewiredConsts.Action.Get ) )
        {
            // If the interaction drawer can transfer directly, input is blocked through an event;
            // otherwise a pick-up action is queued and sent as "step game" at the end of this
            // Update.
            if ( interactionDrawer.TransferIfPossible() )
            {
                EventManager.TriggerEventNoArgs( "block input" );
            }
            else
            {
                nextAction = new PickUpAction( null );
            }
        }
        else if ( player.GetButtonDown( RewiredConsts.Action.Drop ) && InputRuler.instance.IsActionAllowed( RewiredConsts.Action.Drop ) )
        {
            // Same pattern for dropping, using the inventory drawer.
            if ( inventoryDrawer.TransferIfPossible() )
            {
                EventManager.TriggerEventNoArgs( "block input" );
            }
            else
            {
                nextAction = new DropAction( null );
            }
        }
        else if ( player.GetButtonDown( RewiredConsts.Action.OpenInventory ) && InputRuler.instance.IsActionAllowed( RewiredConsts.Action.OpenInventory ) )
        {
            inventoryDrawer.GetComponent<Collapser>().UnfoldAnimated();
        }
        else if ( player.GetButtonDown( RewiredConsts.Action.CloseInventory ) && InputRuler.instance.IsActionAllowed( RewiredConsts.Action.CloseInventory ) )
        {
            inventoryDrawer.GetComponent<Collapser>().CollapseAnimated();
        }
        else if ( savedEventCode != null )
        {
            // Triggering saved event if awaiting it.
            if ( !blocked ) { EventManager.TriggerEvent( savedEventCode, savedEvent ); StartCoroutine( Block() ); }
            else { Debug.Log( "blocked" ); }
            // Cleared whether or not it fired, so an event saved within 0.1 s of the previous one
            // is dropped, not retried.
            savedEventCode = null;
        }
        else if ( InputRuler.instance.state == InputRuler.STATE_DEFAULT )
        {
            // Ability buttons are checked only in the default input state and only when nothing
            // above was handled; the first pressed one sends its CODES index, 0 to 4.
            for ( int i = 0; i < CODES.Length; ++i )
            {
                if ( player.GetButtonDown( CODES[i] ) ) { EventManager.TriggerEventOneArg( "try to use ability", i ); break; }
            }
        }
        // Processing instructions from UI or input.
        if ( nextAction != null )
        {
            // Covers both actions queued above and ones delivered by the "new action" event since
            // the last frame; at most one is sent per frame, and a later one overwrites an earlier
            // one.
            EventManager.TriggerEventOneArg( "step game", nextAction );
            nextAction = null;
        }
    }

    private IEnumerator Block()
    {
        // The 0.1 s window during which Update drops saved events.
        blocked = true;
        yield return new WaitForSeconds( 0.1f );
        blocked = false;
    }

    private void OnEnable()
    {
        // Each registration has a matching removal in OnDisable with the same handler.
        EventManager.StartListeningOneArg( "new action", ActionListener );
        EventManager.StartListeningNoArgs( "ui change", UiChangeListener );
        EventManager.StartListeningNoArgs( "ui reveal", Reveal );
        EventManager.StartListeningNoArgs( "ui conceal", Conceal );
        EventManager.StartListeningNoArgs( "tutorial menu", TutorialMenu );
        EventManager.StartListening( "save event", SaveEventListener );
        EventManager.StartListening( "show menu", ShowMenuListener );
        EventManager.StartListeningNoArgs( "hide menu", HideMenuListener );
    }

    private void OnDisable()
    {
        EventManager.StopListeningOneArg( "new action", ActionListener );
        EventManager.StopListeningNoArgs( "ui change", UiChangeListener );
        EventManager.StopListeningNoArgs( "ui reveal", Reveal );
        EventManager.StopListeningNoArgs( "ui conceal", Conceal );
        EventManager.StopListeningNoArgs( "tutorial menu", TutorialMenu );
        EventManager.StopListening( "save event", SaveEventListener );
        EventManager.StopListening( "show menu", ShowMenuListener );
        EventManager.StopListeningNoArgs( "hide menu", HideMenuListener );
    }

    private void SaveEventListener(Dictionary<string, object> dict)
    {
        // The dictionary must hold a string under "event code"; the same dictionary, including
        // that key, becomes the event's arguments.
        savedEventCode = (string)dict["event code"];
        savedEvent = dict;
    }

    private void ShowMenuListener(Dictionary<string, object> dict)
    {
        DisablerHat disablerHat = menu.GetComponent<DisablerHat>();
        // When the menu's hat is on, the info panel is hidden and the BunchOfButtons stack is
        // reset before the toggle.
        if ( disablerHat.isOn )
        {
            EventManager.TriggerEventOneArg( "hide info", false );
            BunchOfButtons.ResetStack();
        }
        disablerHat.Toggle();
    }

    private void HideMenuListener()
    {
        menu.GetComponent<DisablerHat>().PutOn( true );
    }

    private void ActionListener( object obj )
    {
        // A null payload leaves any already queued action in place.
        if ( obj != null ) { nextAction = (IAction)obj; }
    }

    private void UiChangeListener()
    {
        bool resetStationary = false;
        bool resetMovingAround = false;
        bool rightInputEnabled = false;
        // Only the first map in each d-pad category is read; its enabled flag stands for the whole
        // category.
        foreach ( ControllerMap map in player.controllers.maps.GetAllMapsInCategory( RewiredConsts.Category.DEFAULT_MAP_DPAD_RIGHT ) )
        {
            rightInputEnabled = map.enabled;
            break;
        }
        bool leftInputEnabled = false;
        foreach ( ControllerMap map in player.controllers.maps.GetAllMapsInCategory( RewiredConsts.Category.DEFAULT_MAP_DPAD_LEFT ) )
        {
            leftInputEnabled = map.enabled;
            break;
        }
        // A dpad value of 1 makes the left drawers and action panel active; any other value makes
        // the right ones active, and the else branch mirrors this one side for side.
        if ( Persistence.dpad == 1 )
        {
            inventoryDrawer = inventoryDrawerLeft;
            interactionDrawer = interactionDrawerLeft;
            targetingDrawer = targetingDrawerLeft;
            // The hidden side's targeting is confirmed with false before it is deactivated; an
            // active stationary or moving-around drawer on that side is reset and remembered, so
            // the new side's Listener runs at the end.
            if ( targetingDrawerRight.isActive ) { targetingDrawerRight.ConfirmTarget( false ); }
            targetingDrawerRight.gameObject.SetActive( false );
            resetStationary = stationaryDrawerRight.isActive;
            if ( resetStationary ) { stationaryDrawerRight.ResetUi(); }
            stationaryDrawerRight.gameObject.SetActive( false );
            stationaryDrawer = stationaryDrawerLeft;
            resetMovingAround = movingAroundDrawerRight.isActive;
            if ( resetMovingAround ) { movingAroundDrawerRight.ResetUi(); }
            movingAroundDrawerRight.gameObject.SetActive( false );
            movingAroundDrawer = movingAroundDrawerLeft;
            infoPanelRight.PutOn( true );
            actionsPanelLeft.SetActive( true );
            actionsPanelRight.SetActive( false );
            // The right d-pad maps stay enabled if either category was on, while the left maps are
            // switched off; when both were off, both stay off.
            player.controllers.maps.SetMapsEnabled( rightInputEnabled || leftInputEnabled, RewiredConsts.Category.DEFAULT_MAP_DPAD_RIGHT );
            player.controllers.maps.SetMapsEnabled( false, RewiredConsts.Category.DEFAULT_MAP_DPAD_LEFT );
            inputHintLeft.SetActive( false );
            inputHintRight.SetActive( true );
        }
        else
        {
            inventoryDrawer = inventoryDrawerRight;
            interactionDrawer = interactionDrawerRight;
            targetingDrawer = targetingDrawerRight;
            if ( targetingDrawerLeft.isActive ) { targetingDrawerLeft.ConfirmTarget( false ); }
            targetingDrawerLeft.gameObject.SetActive( false );
            resetStationary = stationaryDrawerLeft.isActive;
            if ( resetStationary ) { stationaryDrawerLeft.ResetUi(); }
            stationaryDrawerLeft.gameObject.SetActive( false );
            stationaryDrawer = stationaryDrawerRight;
            resetMovingAround = movingAroundDrawerLeft.isActive;
            if ( resetMovingAround ) { movingAroundDrawerLeft.ResetUi(); }
            movingAroundDrawerLeft.gameObject.SetActive( false );
            movingAroundDrawer = movingAroundDrawerRight;
            infoPanelLeft.PutOn( true );
            actionsPanelLeft.SetActive( false );
            actionsPanelRight.SetActive( true );
            player.controllers.maps.SetMapsEnabled( false, RewiredConsts.Category.DEFAULT_MAP_DPAD_RIGHT );
            player.controllers.maps.SetMapsEnabled( rightInputEnabled || leftInputEnabled, RewiredConsts.Category.DEFAULT_MAP_DPAD_LEFT );
            inputHintLeft.SetActive( true );
            inputHintRight.SetActive( false );
        }
        // The chosen side's drawers are activated only after the other side's are deactivated;
        // then the refresh events below are broadcast.
        stationaryDrawer.gameObject.SetActive( true );
        targetingDrawer.gameObject.SetActive( true );
        movingAroundDrawer.gameObject.SetActive( true );
        EventManager.TriggerEventOneArg( "ability upgrade", -1 );
        EventManager.TriggerEventNoArgs( "inventory update" );
        EventManager.TriggerEventNoArgs( "interactions update" );
        EventManager.TriggerEventNoArgs( "dpad size change" );
        EventManager.TriggerEventNoArgs( "dpad spacing change" );
        // Listener runs only on a side that took over a drawer that was active, and only after the
        // refresh events.
        if ( resetStationary ) { stationaryDrawer.Listener(); }
        if ( resetMovingAround ) { movingAroundDrawer.Listener(); }
    }
}
