// InGameScene's HUD: UI with both sides' drawers, targeting, info panels and d-pads, the readouts,
// the message log, minimap, zoom, help, the menu with its quit dialogue and the game-over panel.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Start {
  public static partial class Scenes {
    /// <summary>
    /// The HUD is built top-down, and the order matters: ProgressionPanels puts its ShowPowers
    /// button beside ui.quitButton, so it must run after the Quit button is made near the end.
    /// </summary>
    static void Hud(Game game, Camera minimapCamera) {
      Transform hud = Make.Ui("HUD", null).transform;
      hud.gameObject.AddComponent<CanvasGroup>();
      hud.gameObject.AddComponent<FocusOnObject>();
      UI ui = hud.gameObject.AddComponent<UI>();
      ui.fadeInTime = 0.2f;
      ui.fadeInSteps = 5;
      // One poller, marked in-game, is shared by both sides and by every drawer's ColumnNavigator.
      LastInputPoller poller = Make.Add<LastInputPoller>("LastInputPoller", hud);
      poller.inGame = true;

      AbilityDrawer abilities = Make.Ui("Abilities", hud).AddComponent<AbilityDrawer>();
      // Fourteen frame sprites are loaded, from AbilityFrame0 to AbilityFrame13.
      abilities.abilityButtonSprites = new Sprite[14];
      for (int i = 0; i < abilities.abilityButtonSprites.Length; i++) abilities.abilityButtonSprites[i] = Make.Art("AbilityFrame" + i);
      abilities.disabledIconColor = new Color(0.5f, 0.5f, 0.5f);
      // There is one ability button per Pile slot. Each AbilityButton takes the button, a
      // LongPress, the button's own Image as its frame, an Icon child and a Cooldown text.
      for (int i = 0; i < Pile.SIZE; i++) {
        Button button = Make.Button("Ability" + i, abilities.transform);
        AbilityButton slot = button.gameObject.AddComponent<AbilityButton>();
        slot.button = button;
        slot.longPress = button.gameObject.AddComponent<LongPress>();
        slot.frame = button.GetComponent<Image>();
        slot.icon = Make.Ui("Icon", button.transform).AddComponent<Image>();
        slot.cooldown = Make.Text("Cooldown", button.transform);
        // A tap on the button: LongPress tells it from a long press (AbilityDrawer wires both).
        button.onClick.AddListener(() => slot.longPress.onClick.Invoke());
      }

      // Both sides are built the same way and share one ability drawer and one poller. Their parts
      // are then copied into the UI's Left and Right fields.
      Side left = MakeSide("Left", hud, abilities.gameObject, poller);
      Side right = MakeSide("Right", hud, abilities.gameObject, poller);
      ui.inventoryDrawerLeft = left.inventory;
      ui.inventoryDrawerRight = right.inventory;
      ui.interactionDrawerLeft = left.ground;
      ui.interactionDrawerRight = right.ground;
      ui.stationaryDrawerLeft = left.stationary;
      ui.stationaryDrawerRight = right.stationary;
      ui.movingAroundDrawerLeft = left.movingAround;
      ui.movingAroundDrawerRight = right.movingAround;
      ui.actionsPanelLeft = left.actions;
      ui.actionsPanelRight = right.actions;
      ui.targetingDrawerLeft = left.targeting;
      ui.targetingDrawerRight = right.targeting;
      ui.infoPanelLeft = left.info;
      ui.infoPanelRight = right.info;
      ui.inputHintLeft = Make.Ui("InputHintLeft", hud);
      ui.inputHintRight = Make.Ui("InputHintRight", hud);

      // SmartUse is wired to the left side's interaction and ground columns and ground drawer
      // only.
      SmartUse smartUse = Make.Add<SmartUse>("SmartUse", hud);
      smartUse.interactionColumn = left.interactions.GetComponent<ColumnNavigator>();
      smartUse.groundColumn = left.ground.GetComponent<ColumnNavigator>();
      smartUse.groundDrawer = left.ground;

      // The SP bar listens for "mp", not "sp".
      StatsBar hp = Bar("HP", "hp", hud);
      StatsBar sp = Bar("SP", "mp", hud);
      HungerStatus hunger = Make.Text("Hunger", hud).gameObject.AddComponent<HungerStatus>();
      // There are five hunger colours: white, white, yellow, orange and red.
      hunger.statusColors = new[] { Color.white, Color.white, new Color(1f, 1f, 0f), new Color(1f, 0.5f, 0f), new Color(1f, 0f, 0f) };
      Make.Add<PlayerName>("PlayerName", hud).nameText = Make.Text("Name", hud);
      Make.Add<UnspentPointsIndicator>("UnspentPoints", hud).indicator = Make.Ui("UnspentPointsIcon", hud);

      // The log: a scroll view whose content holds the text.
      GameObject logObject = Make.Ui("MessageLog", hud);
      logObject.AddComponent<Image>();
      logObject.AddComponent<ScrollRect>();
      // A double click within 0.3 toggles the log. The log can also be toggled by the ToggleLog
      // button and by the ToggleLog key, all through log.Toggle.
      logObject.AddComponent<DoubleClick>().clickInterval = 0.3f;
      MessageLog log = logObject.AddComponent<MessageLog>();
      log.contentRectTransform = Make.Ui("Content", logObject.transform).GetComponent<RectTransform>();
      log.text = Make.Text("LogText", log.contentRectTransform);
      // In folded mode the log shows three lines and folds or unfolds over 0.2 along linear
      // curves.
      log.linesInFoldedMode = 3;
      log.unfoldCurve = AnimationCurve.Linear(0, 0, 1, 1);
      log.foldCurve = AnimationCurve.Linear(0, 0, 1, 1);
      log.time = 0.2f;
      log.scrollbar = Make.Ui("LogScrollbar", logObject.transform);
      log.viewportBackground = Make.Ui("Viewport", logObject.transform).AddComponent<Image>();
      log.toggleIconTransform = Make.Ui("LogToggleIcon", logObject.transform).GetComponent<RectTransform>();
      logObject.GetComponent<DoubleClick>().onDoubleClick.AddListener(log.Toggle);
      Button logButton = Make.Button("ToggleLog", hud, log.Toggle);
      KeyButton logKey = logObject.AddComponent<KeyButton>();
      logKey.action = RewiredConsts.Action.ToggleLog;
      logKey.onKey.AddListener(log.Toggle);
      // The game writes its messages through this log.
      game.messageLog = log;

      // The minimap sits two levels under a panel it centres the big map in.
      Transform mapPanel = Make.Ui("MapPanel", hud).transform;
      Transform mapHolder = Make.Ui("MapHolder", mapPanel).transform;
      GameObject mapObject = Make.Ui("Minimap", mapHolder);
      Minimap minimap = mapObject.AddComponent<Minimap>();
      // The minimap renders through the camera that Hud receives from its caller.
      minimap.minimapCamera = minimapCamera;
      minimap.smallMinimapLeft = Make.Ui("SmallMinimapLeft", mapObject.transform).AddComponent<RawImage>();
      minimap.smallMinimapRight = Make.Ui("SmallMinimapRight", mapObject.transform).AddComponent<RawImage>();
      minimap.bigMinimap = Make.Ui("BigMinimap", mapObject.transform).AddComponent<RawImage>();
      minimap.minimapEnlarge = AnimationCurve.Linear(0, 0, 1, 1);
      minimap.minimapShrink = AnimationCurve.Linear(0, 0, 1, 1);
      minimap.minimapTransitionSteps = 5;
      minimap.minimapTransitionTime = 0.2f;
      minimap.sfx = new AudioClip("minimapSfx");
      minimap.levelInfoLabel = Make.Text("FloorLabel", mapObject.transform);
      // When the localization changes, the floor label is rebuilt from the "floor_label" key.
      mapObject.AddComponent<LocalizationListener>().localizationChanged.AddListener(() => minimap.UpdateFloorLabel("floor_label"));
      Button mapButton = Make.Button("ToggleMap", hud, minimap.ToggleMapAnimated);
      mapButton.gameObject.AddComponent<KeyButton>().action = RewiredConsts.Action.ToggleMap;

      Make.Ui("ZoomArea", hud).AddComponent<Image>().gameObject.AddComponent<Zoom>();

      // Hat is called with false, so the explanation's box stays active and its hat is off.
      // GetChild(0) is that box, because Hat creates the box first.
      GameObject explanationObject = Hat("Explanation", hud, false);
      Explanation explanation = explanationObject.AddComponent<Explanation>();
      Transform explanationBox = explanationObject.transform.GetChild(0);
      explanation.icon = Make.Ui("ExplanationIcon", explanationBox).AddComponent<Image>();
      explanation.title = Make.Text("ExplanationTitle", explanationBox);
      explanation.description = Make.Text("ExplanationDescription", explanationBox);
      explanation.costPanel = Costs(explanationBox);

      // The menu, its quit confirmation, the help and options panels.
      GameObject menuObject = Hat("Menu", hud, true);
      Transform menuBox = menuObject.transform.GetChild(0);
      ui.menu = menuObject;
      ui.menuPanelDisablerHat = menuObject.GetComponent<DisablerHat>();
      // The menu tells the tutorial and the info panels when it opens and closes.
      Shouter shouter = menuObject.AddComponent<Shouter>();
      // The Shouter sends "menu on" when the menu shows and "menu off" when it hides.
      ui.menuPanelDisablerHat.onShow.AddListener(() => shouter.Shout("menu on"));
      ui.menuPanelDisablerHat.onHide.AddListener(() => shouter.Shout("menu off"));
      // The ShowMenu button sends "showMenu" to the UI and also carries a KeyButton for the Menu
      // action.
      Make.Button("ShowMenu", hud, () => ui.HandleInput("showMenu")).gameObject.AddComponent<KeyButton>().action = RewiredConsts.Action.Menu;
      DisablerHat help = Hat("Help", hud, true).GetComponent<DisablerHat>();
      InGameHelp helpPanel = help.gameObject.AddComponent<InGameHelp>();
      Transform helpBox = help.transform.GetChild(0);
      helpPanel.tableOfContents = Make.Ui("HelpContents", helpBox);
      helpPanel.content = Make.Ui("HelpContent", helpBox).GetComponent<RectTransform>();
      helpPanel.scrollbar = Make.Ui("HelpScrollbar", helpBox);
      // HelpBack toggles the help hat. TopicBack calls HideTopic, has a BackKey, and starts
      // inactive together with the scrollbar.
      helpPanel.helpBackButton = Make.Button("HelpBack", helpBox, help.Toggle);
      helpPanel.topicBackButton = Make.Button("TopicBack", helpBox, helpPanel.HideTopic);
      helpPanel.topicBackButton.gameObject.AddComponent<BackKey>();
      helpPanel.topicBackButton.gameObject.SetActive(false);
      helpPanel.scrollbar.SetActive(false);
      // The only topic here is "moving". It starts inactive, and the HelpMoving entry in the table
      // of contents shows it.
      GameObject topic = Make.Ui("HelpTopicMoving", helpBox);
      Label("HelpTopicMovingText", topic.transform, "help_moving");
      topic.SetActive(false);
      Make.Button("HelpMoving", helpPanel.tableOfContents.transform, () => helpPanel.ShowTopic(topic));
      KeyButton helpKey = Make.Ui("HelpKey", hud).AddComponent<KeyButton>();
      helpKey.action = RewiredConsts.Action.ToggleHelp;
      // The help key is marked to ignore the input ruler.
      helpKey.ignoreInputRuler = true;
      helpKey.onKey.AddListener(help.Toggle);
      ui.optionsDisablerHat = OptionsPanel(hud);
      // The quit confirmation hat hides the menu's buttons (its first child) and shows the
      // confirmation beside them; save & quit is taken only while it is on.
      ui.quitConfirmationDialogue = Hat("QuitDialogue", menuBox, false).GetComponent<DisablerHat>();
      // This first child is the QuitDialogue's box. It holds the menu's own buttons, which the
      // confirmation replaces while the hat is on.
      Transform menuButtons = ui.quitConfirmationDialogue.transform.GetChild(0);
      GameObject confirm = Make.Ui("QuitConfirm", ui.quitConfirmationDialogue.transform);
      // The confirmation starts inactive, which matches the hat starting off.
      confirm.SetActive(false);
      ui.quitConfirmationDialogue.onHide.AddListener(() => confirm.SetActive(true));
      ui.quitConfirmationDialogue.onShow.AddListener(() => confirm.SetActive(false));
      ui.saveAndExitButton = Make.Button("SaveAndQuit", confirm.transform, () => ui.HandleInput("save&quit"));
      // Cancel sends the same "quit" input as the Quit button.
      Make.Button("QuitCancel", confirm.transform, () => ui.HandleInput("quit"));
      // Help shouts "hide menu" before it toggles the help panel.
      Make.Button("Help", menuButtons, () => { shouter.Shout("hide menu"); help.Toggle(); });
      // Options toggles the menu hat and then the options hat.
      Make.Button("Options", menuButtons, () => { ui.menuPanelDisablerHat.Toggle(); ui.optionsDisablerHat.Toggle(); });
      ui.quitButton = Make.Button("Quit", menuButtons, () => ui.HandleInput("quit"));
      Make.Button("GiveUp", menuButtons, () => ui.HandleInput("give up"));
      // The finish-tutorial button gets no listener here and starts hidden.
      ui.finishTutorialButton = Make.Button("FinishTutorial", menuButtons);
      ui.finishTutorialButton.gameObject.SetActive(false);

      game.gameOverMessage = Make.Ui("GameOver", hud);
      Label("GameOverText", game.gameOverMessage.transform, "game_over_label");
      Make.Button("GameOverContinue", game.gameOverMessage.transform, game.GameOverContinue);
      // On to the Mortuary with the score upload kept on, or turned off.
      LabelledButton("GameOverUploadOn", game.gameOverMessage.transform, "mortuary_upload_on", () => game.ToTheNextScreen(true));
      LabelledButton("GameOverUploadOff", game.gameOverMessage.transform, "mortuary_upload_off", () => game.ToTheNextScreen(false));
      // The game-over panel and the fade screen both start inactive.
      game.gameOverMessage.SetActive(false);
      game.fadeScreen = Make.Ui("FadeScreen", hud);
      game.fadeScreen.SetActive(false);
      // ProgressionPanels needs ui.quitButton, which was assigned above.
      ProgressionPanels(hud, ui);
      TutorialPanel(hud, ui, game);
    }

    /// <summary>
    /// Side holds one side's parts so that Hud can copy them into the UI's Left and Right fields.
    /// </summary>
    class Side {
      public CollapsibleDrawer inventory, ground;
      public StaticDrawer interactions;
      public Cancelling stationary, movingAround;
      public GameObject actions;
      public Targeting targeting;
      public InvisibleTopHat info;
    }

    /// One side's drawers, cancel drawers, targeting with its pads, and info panel.
    static Side MakeSide(string side, Transform hud, GameObject abilityDrawer, LastInputPoller poller) {
      Side s = new Side();
      s.actions = Make.Ui("Actions" + side, hud);
      // The two capacity texts sit under the side's actions panel and are shared by the drawers,
      // both cancel drawers and the targeting.
      Text invCapacity = Make.Text("InventoryCapacity" + side, s.actions.transform);
      Text groundCapacity = Make.Text("GroundCapacity" + side, s.actions.transform);
      // Inventory updates on "show inventory" and sends items to "ground". Ground updates on
      // "ground update" and sends items to "inventory". Interactions update on "interactions
      // update" and send to "none".
      s.inventory = Drawer<CollapsibleDrawer, InventoryTransferManager>("Inventory" + side, s.actions.transform, "show inventory", "inventory", "ground", poller);
      s.ground = Drawer<CollapsibleDrawer, InteractionTransferManager>("Ground" + side, s.actions.transform, "ground update", "ground", "inventory", poller);
      s.interactions = Drawer<StaticDrawer, InteractionTransferManager>("Interactions" + side, s.actions.transform, "interactions update", "interactions", "none", poller);
      s.inventory.capacityText = invCapacity;
      s.ground.capacityText = groundCapacity;
      // Each transfer column points at the other's TransferManager, the M component that Drawer
      // added. Interactions point at the inventory's.
      s.inventory.otherTransferManager = s.ground.GetComponent<TransferManager>();
      s.ground.otherTransferManager = s.inventory.GetComponent<TransferManager>();
      s.interactions.otherTransferManager = s.inventory.GetComponent<TransferManager>();
      // Only the inventory column gets a focus action. The other columns keep the -1 that Drawer
      // set.
      s.inventory.GetComponent<ColumnNavigator>().focusAction = RewiredConsts.Action.Inventory;
      // Ground is the inventory's left neighbour, and the inventory is ground's right neighbour.
      s.inventory.GetComponent<ColumnNavigator>().neighbourLeft = s.ground.GetComponent<ColumnNavigator>();
      s.ground.GetComponent<ColumnNavigator>().neighbourRight = s.inventory.GetComponent<ColumnNavigator>();
      // The stationary and moving-around cancel drawers go under the HUD, not under the actions
      // panel.
      s.stationary = Cancel("Stationary" + side, hud, "stationary mode", invCapacity, groundCapacity);
      s.movingAround = Cancel("MovingAround" + side, hud, "moving around mode", invCapacity, groundCapacity);

      GameObject dpad = Make.Ui("DirectionalPad" + side, hud);
      DirectionalPad pad = dpad.AddComponent<DirectionalPad>();
      // The pad's buttons sit in its first child, which DpadDisabler hides when the pad is off or
      // the device used last is a keyboard or a gamepad; the keys still move through the pad.
      Transform buttons = Make.Ui("DpadButtons" + side, dpad.transform).transform;
      dpad.AddComponent<DpadDisabler>();
      // The pad buttons send "n", "s", "w" and "e", plus "wait", to MoveInDirection.
      pad.buttonUp = PadButton("Up" + side, buttons, () => pad.MoveInDirection("n"));
      pad.buttonDown = PadButton("Down" + side, buttons, () => pad.MoveInDirection("s"));
      pad.buttonLeft = PadButton("Left" + side, buttons, () => pad.MoveInDirection("w"));
      pad.buttonRight = PadButton("Right" + side, buttons, () => pad.MoveInDirection("e"));
      PadButton("Wait" + side, buttons, () => pad.MoveInDirection("wait"));
      GameObject tpad = Make.Ui("TargetingPad" + side, hud);
      TargetingDpad targetingPad = tpad.AddComponent<TargetingDpad>();

      GameObject targetingObject = Make.Ui("Targeting" + side, hud);
      s.targeting = targetingObject.AddComponent<Targeting>();
      // The aim buttons send the same direction letters, and confirm, cancel, next and prev, to
      // Targeting.TouchInput.
      targetingPad.buttonUp = PadButton("AimUp" + side, tpad.transform, () => s.targeting.TouchInput("n"));
      targetingPad.buttonDown = PadButton("AimDown" + side, tpad.transform, () => s.targeting.TouchInput("s"));
      targetingPad.buttonLeft = PadButton("AimLeft" + side, tpad.transform, () => s.targeting.TouchInput("w"));
      targetingPad.buttonRight = PadButton("AimRight" + side, tpad.transform, () => s.targeting.TouchInput("e"));
      Make.Button("AimConfirm" + side, targetingObject.transform, () => s.targeting.TouchInput("confirm"));
      Make.Button("AimCancel" + side, targetingObject.transform, () => s.targeting.TouchInput("cancel"));
      // Targeting is given the ability drawer, both capacity texts and both pads.
      s.targeting.abilityDrawer = abilityDrawer;
      s.targeting.invCapacityText = invCapacity.gameObject;
      s.targeting.groundCapacityText = groundCapacity.gameObject;
      s.targeting.directionalPad = dpad;
      s.targeting.targetingPad = tpad;
      s.targeting.nextTargetObject = Make.Button("NextTarget" + side, hud, () => s.targeting.TouchInput("next")).gameObject;
      s.targeting.prevTargetObject = Make.Button("PrevTarget" + side, hud, () => s.targeting.TouchInput("prev")).gameObject;
      // The cursor, trajectory and blocked-trajectory symbols are prefabs made by Symbol.
      s.targeting.cursorSymbol = Symbol("Cursor");
      s.targeting.trajectorySymbol = Symbol("Trajectory");
      s.targeting.trajectoryBlockedSymbol = Symbol("TrajectoryBlocked");
      s.targeting.horizontal = RewiredConsts.Action.MoveHorizontal;
      s.targeting.vertical = RewiredConsts.Action.MoveVertical;
      s.targeting.trajectoryColor = new Color(1f, 1f, 0f);
      s.targeting.activeSymbolColor = new Color(1f, 0f, 0f);

      // The info panel: icon, title, description and the Use / Get|Drop / Cancel buttons.
      GameObject infoObject = Make.Ui("InfoPanel" + side, s.actions.transform);
      infoObject.AddComponent<CanvasGroup>();
      s.info = infoObject.AddComponent<InvisibleTopHat>();
      // The info panel's invisible hat starts on and uses a single step.
      s.info.isOn = true;
      s.info.steps = 1;
      InfoPanel info = infoObject.AddComponent<InfoPanel>();
      info.content = Make.Ui("InfoContent" + side, infoObject.transform).GetComponent<RectTransform>();
      info.icon = Make.Ui("InfoIcon" + side, info.content).AddComponent<Image>();
      info.title = Make.Text("InfoTitle" + side, info.content);
      info.description = Make.Text("InfoDescription" + side, info.content);
      info.costPanel = Costs(info.content);
      info.useButton = Make.Button("InfoUse" + side, info.content);
      Make.Text("InfoUseLabel" + side, info.useButton.transform);
      info.transferButton = Make.Button("InfoTransfer" + side, info.content);
      Make.Text("InfoTransferLabel" + side, info.transferButton.transform);
      // A press on Use or Get/Drop hides the panel first (SlimLongPress), then the click acts.
      foreach (Button button in new[] { info.useButton, info.transferButton }) {
        SlimLongPress press = button.gameObject.AddComponent<SlimLongPress>();
        // The press handler is called with a null event.
        button.onClick.AddListener(() => press.OnPointerDown(null));
      }
      // Cancel triggers "hide info" with the argument true.
      info.cancelButton = Make.Button("InfoCancel" + side, info.content, () => EventManager.TriggerEventOneArg("hide info", true));
      return s;
    }

    /// A drawer column: Pile.SIZE slot buttons that move their item to the other drawer.
    static T Drawer<T, M>(string name, Transform parent, string eventCode, string code, string destination, LastInputPoller poller)
        where T : CollapsibleDrawer where M : TransferManager {
      // StaticDrawer is used as T, so the constraint requires it to derive from CollapsibleDrawer.
      GameObject column = Make.Ui(name, parent);
      Collapser collapser = column.AddComponent<Collapser>();
      // Collapsing and unfolding each take 0.1 in 2 steps. The dy is -20 unfolded and -4
      // collapsed, and up to Pile.SIZE items are allowed while collapsed.
      collapser.collapseTime = collapser.unfoldTime = 0.1f;
      collapser.collapseSteps = collapser.unfoldSteps = 2;
      collapser.unfoldDy = -20;
      collapser.collapsedDy = -4;
      collapser.collapsedItemLimit = Pile.SIZE;
      ColumnNavigator navigator = column.AddComponent<ColumnNavigator>();
      // Every column starts with -1 as its focus action. MakeSide replaces it only for the
      // inventory.
      navigator.focusAction = -1;
      navigator.lastInputPoller = poller;
      // The transfer manager's code names this column.
      column.AddComponent<M>().code = code;
      for (int i = 0; i < Pile.SIZE; i++) {
        Button button = Make.Button(name + i, column.transform);
        StackableButton slot = button.gameObject.AddComponent<StackableButton>();
        slot.button = button;
        slot.icon = button.GetComponent<Image>();
        slot.longPress = button.gameObject.AddComponent<LongPress>();
        slot.flickSubscriber = button.gameObject.AddComponent<FlickSubscriber>();
        slot.flickSubscriber.interactable = true;
        button.gameObject.AddComponent<Flick>();
        slot.transfer = button.gameObject.AddComponent<ItemTransfer>();
        // Each slot sends its item to the destination column. The item is a child RectTransform of
        // the slot button.
        slot.transfer.destination = destination;
        slot.transfer.item = Make.Ui(name + i + "Item", button.transform).GetComponent<RectTransform>();
        // Shiver and transfer each take 0.1 in 3 steps along linear curves, and the shiver moves 4
        // on x.
        slot.transfer.shiverTime = slot.transfer.transferTime = 0.1f;
        slot.transfer.shiverSteps = slot.transfer.transferSteps = 3;
        slot.transfer.shiverCurve = AnimationCurve.Linear(0, 0, 1, 1);
        slot.transfer.transferCurve = AnimationCurve.Linear(0, 0, 1, 1);
        slot.transfer.shiverDx = 4;
        // A tap on the slot: LongPress tells it from a long press.
        button.onClick.AddListener(() => slot.longPress.onClick.Invoke());
        // The column's keys submit the focused slot (ColumnNavigator sets its listener).
        button.gameObject.AddComponent<ReactWhenFocused>();
      }
      // The drawer component is added after its slots exist, and it listens for eventCode.
      T drawer = column.AddComponent<T>();
      drawer.updateEventCode = eventCode;
      return drawer;
    }

    /// <summary>
    /// A cancel drawer is a CanvasGroup with an invisible hat that starts on, a Cancelling
    /// component listening for eventCode, and one button that calls Cancel.
    /// </summary>
    static Cancelling Cancel(string name, Transform parent, string eventCode, Text invCapacity, Text groundCapacity) {
      GameObject go = Make.Ui(name, parent);
      go.AddComponent<CanvasGroup>();
      go.AddComponent<InvisibleHat>().isOn = true;
      Cancelling cancelling = go.AddComponent<Cancelling>();
      cancelling.eventCode = eventCode;
      cancelling.invCapacityText = invCapacity.gameObject;
      cancelling.groundCapacityText = groundCapacity.gameObject;
      Make.Button(name + "Cancel", go.transform, cancelling.Cancel);
      return cancelling;
    }

    /// <summary>
    /// PadButton returns the RectTransform, because the pads store their buttons as RectTransforms.
    /// </summary>
    static RectTransform PadButton(string name, Transform parent, UnityAction onClick) {
      return Make.Button(name, parent, onClick).GetComponent<RectTransform>();
    }

    /// <summary>
    /// The bar listens for the stat and changes over 0.1 in 2 steps. Its text is a child of the
    /// bar.
    /// </summary>
    static StatsBar Bar(string name, string stat, Transform parent) {
      GameObject go = Make.Ui(name, parent);
      go.AddComponent<Slider>();
      StatsBar bar = go.AddComponent<StatsBar>();
      bar.listeningFor = stat;
      bar.changeTime = 0.1f;
      bar.changeSteps = 2;
      bar.changeCurve = AnimationCurve.Linear(0, 0, 1, 1);
      bar.textRepresentation = Make.Text(name + "Text", go.transform);
      return bar;
    }

    /// <summary>
    /// Costs builds the HP, SP and cooldown texts under one CostPanel and stores their GameObjects.
    /// </summary>
    static CostPanel Costs(Transform parent) {
      CostPanel costs = Make.Ui("Costs", parent).AddComponent<CostPanel>();
      costs.hpCost = Make.Text("HpCost", costs.transform).gameObject;
      costs.spCost = Make.Text("SpCost", costs.transform).gameObject;
      costs.cooldown = Make.Text("CooldownCost", costs.transform).gameObject;
      return costs;
    }

    /// A panel under a DisablerHat (on = hidden): the hat's first child is what shows.
    static GameObject Hat(string name, Transform parent, bool hidden) {
      GameObject go = Make.Ui(name, parent);
      // The box is created before anything else under go, so callers can reach it with
      // GetChild(0).
      GameObject box = Make.Ui(name + "Box", go.transform);
      DisablerHat hat = go.AddComponent<DisablerHat>();
      hat.isOn = hidden;
      // The box's active state is always the opposite of the hat's isOn.
      box.SetActive(!hidden);
      return go;
    }

    /// <summary>
    /// Symbol makes a prefab whose SpriteRenderer shows the art of the same name.
    /// </summary>
    static GameObject Symbol(string name) {
      GameObject symbol = EngineHost.NewPrefab(name + "Symbol");
      symbol.AddComponent<SpriteRenderer>().sprite = Make.Art(name);
      return symbol;
    }
  }
}
