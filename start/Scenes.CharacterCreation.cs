// Character creation: the yokai list, the first-run capture sequence, game modes, lore, powers and renaming.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Start {
  public static partial class Scenes {
    static void CharacterCreation() {
      Basics();
      Sound();
      LastInputPoller poller = Make.Add<LastInputPoller>("InputPoller");
      // The poller gets an empty array, so no object is selected by default in this scene.
      poller.selectedByDefault = new GameObject[0];

      // The CharacterCreation component sits on the canvas, and the button lambdas below capture
      // it. Each panel built here is a child of this canvas, except the capture intro.
      GameObject canvas = Make.Ui("CreationCanvas", null);
      canvas.AddComponent<CanvasGroup>();
      CharacterCreation creation = canvas.AddComponent<CharacterCreation>();
      creation.failedToLoadData = Label("FailedToLoadData", canvas.transform, "creation_failed_to_load").gameObject;

      // The list and the info of the selected yokai.
      GameObject yokaiPanel = Make.Ui("YokaiPanel", canvas.transform);
      yokaiPanel.AddComponent<CanvasGroup>();
      GameObject listObject = Make.Ui("YokaiList", yokaiPanel.transform);
      YokaiList list = listObject.AddComponent<YokaiList>();
      // One material, made with a null shader, is shared by the list's locked cells and the
      // roulette's disabled cells.
      Material locked = new Material((Shader)null);
      // One grid cell per playable entry of the index, named by its yokaiIndex, for example
      // "Cell5". A click on any cell calls list.ChangeFocus. Entries that are not playable get no
      // cell.
      foreach (YokaiEntry entry in global::YokaiIndex.yokai)
        if (entry.playable) ListCell(Make.Ui("Cell" + entry.yokaiIndex, listObject.transform)).onClick.AddListener(list.ChangeFocus);
      // The list item prefab gets a RectTransform first, then the same Image, Button, EventTrigger
      // and Animator as the grid cells, through ListCell.
      list.listItem = EngineHost.NewPrefab("ListItem");
      list.listItem.AddComponent<RectTransform>();
      ListCell(list.listItem);
      list.yokaiName = Make.Text("YokaiName", yokaiPanel.transform);
      list.yokaiSpecies = Make.Text("YokaiSpecies", yokaiPanel.transform);
      list.description = Make.Text("Description", yokaiPanel.transform);
      // Seven entries per row. The roulette copies this count into its cols at the line that sets
      // them, so both read the grid with the same width.
      list.entriesPerRaw = 7;
      // This grey is used again as the roulette's nonActiveColor, so idle cells look the same in
      // both.
      list.inactiveColour = new Color(0.6f, 0.6f, 0.6f, 1f);
      list.activeColour = Color.white;
      list.lockedMaterial = locked;
      list.lockedColor = Color.black;
      list.lockedText = "???";
      list.lastInputPoller = poller;
      // Each of the four list buttons passes a command string to creation.HandleButton. Select
      // sends "next", not "select".
      list.powersButton = LabelledButton("Powers", yokaiPanel.transform, "creation_powers", () => creation.HandleButton("powers"));
      list.loreButton = LabelledButton("Lore", yokaiPanel.transform, "creation_lore", () => creation.HandleButton("lore"));
      list.renameButton = LabelledButton("Rename", yokaiPanel.transform, "creation_rename", () => creation.HandleButton("rename"));
      list.selectButton = LabelledButton("Select", yokaiPanel.transform, "creation_select", () => creation.HandleButton("next"));
      Button back = LabelledButton("Back", yokaiPanel.transform, "creation_back", () => creation.HandleButton("back"));
      // The Back button's BackKey is stored in both list.backButton and
      // creation.backButtonBackKey, so both refer to the same component. It gets a fresh empty
      // onBackKey event and starts in focus.
      list.backButton = creation.backButtonBackKey = back.gameObject.AddComponent<BackKey>();
      list.backButton.onBackKey = new UnityEvent();
      list.backButton.inFocus = true;

      // The roulette sits on the same object as the list and is also stored in creation.roulette.
      Roulette roulette = creation.roulette = listObject.AddComponent<Roulette>();
      // All five buttons of the yokai panel, Back included, are given to the roulette as its
      // disabledButtons.
      roulette.disabledButtons = new[] { list.powersButton, list.loreButton, list.renameButton, list.selectButton, back };
      roulette.cols = list.entriesPerRaw;
      // A linear curve from 0.05 at input 0 to 0.3 at input 1, for example 0.175 at input 0.5, is
      // used over 12 steps.
      roulette.steps = 12;
      roulette.curve = AnimationCurve.Linear(0f, 0.05f, 1f, 0.3f);
      roulette.activeColor = Color.white;
      roulette.nonActiveColor = list.inactiveColour;
      roulette.disabledMaterial = locked;
      roulette.transitionDelay = 1f;

      // Game modes.
      GameObject modesPanel;
      // The game-mode hat is stored as both creation.gameMode and roulette.gameModeSelection. The
      // out value is the object the mode widgets are placed under.
      creation.gameMode = roulette.gameModeSelection = Hat("GameModeSelection", canvas.transform, out modesPanel);
      creation.gameMode.gameObject.AddComponent<AudioFeedback>();
      GameModes modes = creation.gameMode.gameObject.AddComponent<GameModes>();
      modes.gameModeBox = Make.Ui("GameModeBox", modesPanel.transform).transform;
      modes.gameModeBox.gameObject.AddComponent<ToggleGroup>();
      // The toggles keep this order in gameModeButtons, so index 2 is "Tutorial". All of them sit
      // under gameModeBox, which holds their ToggleGroup.
      string[] modeNames = { "Hunt", "Endless", "Tutorial", "Picnic" };
      modes.gameModeButtons = new GameObject[modeNames.Length];
      for (int i = 0; i < modeNames.Length; i++) {
        GameObject toggle = Make.Ui(modeNames[i], modes.gameModeBox);
        toggle.AddComponent<Toggle>();
        modes.gameModeButtons[i] = toggle;
      }
      modes.gameModeName = Make.Text("GameModeName", modesPanel.transform);
      modes.gameModeDescription = Make.Text("GameModeDescription", modesPanel.transform);
      // OK calls modes.SelectGameMode. The back button only toggles the game-mode hat.
      modes.okButton = LabelledButton("GameModeOk", modesPanel.transform, "creation_start", modes.SelectGameMode);
      LabelledButton("GameModeBack", modesPanel.transform, "creation_back", () => creation.gameMode.Toggle());

      // Renaming.
      GameObject namePanel;
      // Only the hat's GameObject is stored. The OK and cancel lambdas fetch its DisablerHat with
      // GetComponent each time they are clicked.
      creation.nameDialogue = Hat("NameDialogue", canvas.transform, out namePanel).gameObject;
      creation.nameField = Make.Ui("NameField", namePanel.transform).AddComponent<InputField>();
      // OK sends "ok" to HandleButton before toggling the dialogue. Cancel only toggles it.
      LabelledButton("NameOk", namePanel.transform, "creation_ok", () => {
        creation.HandleButton("ok");
        creation.nameDialogue.GetComponent<DisablerHat>().Toggle();
      });
      LabelledButton("NameCancel", namePanel.transform, "creation_cancel", () => creation.nameDialogue.GetComponent<DisablerHat>().Toggle());

      // LorePanel reads list.loreButton, so it must run after the Lore button has been assigned
      // above.
      LorePanel(canvas.transform, list.loreButton);
      PowersPanel(canvas.transform);
      // CaptureIntro comes last because it needs the finished list and the yokai panel.
      CaptureIntro(list, yokaiPanel);
    }

    /// A cell of the yokai grid.
    static Button ListCell(GameObject cell) {
      // ListCell adds Image, Button, EventTrigger and Animator, and returns the Button so that
      // callers can attach click listeners.
      cell.AddComponent<Image>();
      Button button = cell.AddComponent<Button>();
      cell.AddComponent<EventTrigger>();
      cell.AddComponent<Animator>();
      return button;
    }

    static void LorePanel(Transform parent, Button loreButton) {
      GameObject panel;
      DisablerHat hat = Hat("LorePanel", parent, out panel);
      Lore lore = hat.gameObject.AddComponent<Lore>();
      lore.loreButton = loreButton;
      // The ShowArt and ShowTranscript buttons both call lore.ToggleTranscriptArt.
      lore.artButton = LabelledButton("ShowArt", panel.transform, "creation_lore_art", lore.ToggleTranscriptArt).gameObject;
      lore.transcriptButton = LabelledButton("ShowTranscript", panel.transform, "creation_lore_transcript", lore.ToggleTranscriptArt).gameObject;
      lore.art = Make.Ui("Art", panel.transform).AddComponent<Image>();
      lore.artThumbnail = Make.Ui("ArtThumbnail", panel.transform);
      lore.artThumbnail.AddComponent<Image>();
      lore.frame = Make.Ui("Frame", panel.transform);
      lore.speechBubble = Make.Ui("SpeechBubble", panel.transform);
      lore.transcriptScrollView = Make.Ui("TranscriptScrollView", panel.transform);
      // The transcript text goes under TranscriptContent, which is a child of the scroll view.
      lore.transcriptContent = Make.Ui("TranscriptContent", lore.transcriptScrollView.transform).GetComponent<RectTransform>();
      lore.transcript = Make.Text("Transcript", lore.transcriptContent);
      LabelledButton("CloseLore", panel.transform, "options_close", () => hat.Toggle());
    }

    /// <summary>
    /// The same builder is also called for the in-game HUD by ProgressionPanels, so both scenes get
    /// an identical Powers panel.
    /// </summary>
    static void PowersPanel(Transform parent) {
      GameObject panel;
      DisablerHat hat = Hat("PowersPanel", parent, out panel);
      Powers powers = hat.gameObject.AddComponent<Powers>();
      Transform p = panel.transform;
      powers.yokaiIcon = Make.Ui("PowersIcon", p).AddComponent<Image>();
      powers.yokaiName = Make.Text("PowersName", p);
      powers.yokaiLevel = Make.Text("PowersLevel", p);
      powers.pointsLabel = Make.Text("PointsLabel", p);
      powers.pointsValue = Make.Text("PointsValue", p);
      // The bars are filled (GetComponentInChildren) before the panel shows, so they stand outside its container.
      powers.hpBar = Make.Ui("HpBar", hat.transform).AddComponent<Slider>();
      Make.Text("HpText", powers.hpBar.transform);
      powers.spBar = Make.Ui("SpBar", hat.transform).AddComponent<Slider>();
      Make.Text("SpText", powers.spBar.transform);
      powers.attackText = Make.Text("Attack", p);
      powers.defenseText = Make.Text("Defense", p);
      powers.evasionText = Make.Text("Evasion", p);
      powers.speedText = Make.Text("Speed", p);
      powers.toHitText = Make.Text("ToHit", p);
      powers.movementSpeedText = Make.Text("MovementSpeed", p);
      powers.abilityName = Make.Text("AbilityName", p);
      powers.abilityDescription = Make.Text("AbilityDescription", p);
      powers.minLevelText = Make.Text("MinLevel", p);
      powers.levelPointsText = Make.Text("LevelPoints", p);
      powers.shortcutText = Make.Text("Shortcut", p);
      powers.abilitySelected = new UnityEvent();
      // This cost panel is built inline. The Costs helper used by the HUD builds one the same way,
      // but names its cooldown text "CooldownCost".
      powers.costPanel = Make.Add<CostPanel>("CostPanel", p);
      powers.costPanel.hpCost = Make.Text("HpCost", powers.costPanel.transform).gameObject;
      powers.costPanel.spCost = Make.Text("SpCost", powers.costPanel.transform).gameObject;
      powers.costPanel.cooldown = Make.Text("Cooldown", powers.costPanel.transform).gameObject;
      powers.abilityBox = Make.Ui("AbilityBox", p).transform;
      powers.abilityBox.gameObject.AddComponent<ToggleGroup>();
      // Eight ability toggles go under abilityBox, in one ToggleGroup. They are not stored on
      // Powers. In game, ProgressionPanels renames them Power0 to Power7.
      for (int i = 0; i < 8; i++) {
        GameObject toggle = Make.Ui("Ability" + i, powers.abilityBox);
        toggle.AddComponent<Image>();
        toggle.AddComponent<Toggle>();
      }
      // The array has MAX_LEVEL + 1 entries because there is one pip per level from 0 up to
      // MAX_LEVEL inclusive.
      powers.levels = new AbilityLevelButton[Ability.MAX_LEVEL + 1];
      for (int i = 0; i <= Ability.MAX_LEVEL; i++) {
        Button pip = Make.Button("Level" + i, p);
        pip.gameObject.AddComponent<AudioFeedback>();
        AbilityLevelButton level = powers.levels[i] = pip.gameObject.AddComponent<AbilityLevelButton>();
        level.level = i;
        level.selectedColor = Color.white;
        level.filledColor = new Color(0.6f, 0.6f, 0.6f, 1f);
        level.emptyColor = Color.black;
        // A click on a pip runs level.ProcessClick, and the pip's onClicked event reports the
        // level to powers.AbilityLevelSelected.
        level.onClicked = new AbilityLevelButton.LevelSelectedEvent();
        level.onClicked.AddListener(powers.AbilityLevelSelected);
        pip.onClick.AddListener(level.ProcessClick);
      }
      // The switch reads the UIHorizontal action with a 0.2 debounce and passes axis changes to
      // powers.SwitchAbilityLevel.
      AbilityLevelSwitch levelSwitch = Make.Add<AbilityLevelSwitch>("LevelSwitch", p);
      levelSwitch.debounce = 0.2f;
      levelSwitch.selectAction = RewiredConsts.Action.UIHorizontal;
      levelSwitch.axisValueChanged = new AxisEvent();
      levelSwitch.axisValueChanged.AddListener(powers.SwitchAbilityLevel);
      powers.noPowers = Label("NoPowers", p, "creation_no_powers").gameObject;
      powers.abilityLevelHintLeft = Make.Ui("LevelHintLeft", p);
      powers.abilityLevelHintRight = Make.Ui("LevelHintRight", p);
      powers.upgradeButton = LabelledButton("Upgrade", p, "creation_upgrade", powers.Upgrade);
      powers.closeButton = LabelledButton("ClosePowers", p, "options_close", () => hat.Toggle());
    }

    /// The first-run overlay: three operations type and fill, the eyes stare, and the starting yokai fly into the list.
    static void CaptureIntro(YokaiList list, GameObject yokaiPanel) {
      GameObject container;
      DisablerHat hat = Hat("CaptureIntro", null, out container);
      Intro intro = hat.gameObject.AddComponent<Intro>();
      intro.yokaiList = list;
      intro.yokaiPanel = yokaiPanel.GetComponent<RectTransform>();
      intro.placingCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
      intro.operationPanel = Make.Ui("OperationPanel", container.transform).GetComponent<RectTransform>();
      intro.initOperation = Operation("InitOperation", intro.operationPanel, "creation_op_init");
      intro.scanOperation = Operation("ScanOperation", intro.operationPanel, "creation_op_scan");
      intro.captureOperation = Operation("CaptureOperation", intro.operationPanel, "creation_op_capture");
      // The operations chain through their onComplete events. Init starts scan after 0.5, scan
      // starts capture after 0.5, capture shows the eyeballs after 1, and the eyes' completion
      // calls ChangeInterface(0.5).
      intro.initOperation.onComplete.AddListener(() => intro.scanOperation.Commence(0.5f));
      intro.scanOperation.onComplete.AddListener(() => intro.captureOperation.Commence(0.5f));
      intro.captureOperation.onComplete.AddListener(() => intro.ShowEyeballs(1f));

      EyeballThing thing = intro.eyeballThing = Eyeballs("EyeballThing", container.transform);
      thing.onComplete.AddListener(() => intro.ChangeInterface(0.5f));

      intro.iconPanel = Make.Ui("IconPanel", container.transform);
      // The icon panel is given a 600 by 100 size.
      intro.iconPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(600, 100);
      intro.yokaiIcon = IconPrefab("YokaiIcon");
    }

    /// An operation of the capture sequence: a slider with its label, and the output shown when it is done.
    static IntroOperation Operation(string name, Transform parent, string key) {
      // Each operation is a slider with a label taken from key, plus an output label that shows
      // "creation_op_done".
      GameObject go = Make.Ui(name, parent);
      go.AddComponent<Slider>();
      Label(name + "Label", go.transform, key);
      IntroOperation operation = go.AddComponent<IntroOperation>();
      operation.output = Label(name + "Output", go.transform, "creation_op_done");
      operation.onComplete = new UnityEvent();
      operation.typingColor = Color.white;
      operation.finishedColor = new Color(0.5f, 1f, 0.5f, 1f);
      operation.exitCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
      // It exits toward x = 800 in 10 steps, along a linear curve.
      operation.exitX = 800f;
      operation.exitSteps = 10;
      return operation;
    }

    /// The staring eyes of a capture: an eye grid that opens, pulls together and flashes.
    static EyeballThing Eyeballs(string name, Transform parent) {
      // The eye grid is 800 by 480. The same builder makes the ritual eyes in ProgressionPanels.
      GameObject eyes = Make.Ui(name, parent);
      eyes.GetComponent<RectTransform>().sizeDelta = new Vector2(800, 480);
      eyes.AddComponent<Image>();
      EyeballThing thing = eyes.AddComponent<EyeballThing>();
      // The moving eyeball is a prefab from IconPrefab. The fixed eyeball is art.
      thing.eyeball = IconPrefab(name + "Eyeball");
      thing.fixedEyeball = Make.Art("fixedEyeball");
      thing.firstEyeTime = 0.5f;
      thing.eyeOpeningInterval = 1f;
      thing.lookingTime = 1f;
      thing.eyeballPull = AnimationCurve.Linear(0f, 0f, 1f, 1f);
      thing.eyeballPullSteps = 20;
      // The flash rises from 0 to 1 by time 0.2, then falls back to 0 by time 2.
      thing.flash = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.2f, 1f), new Keyframe(2f, 0f));
      thing.onComplete = new UnityEvent();
      return thing;
    }

    /// <summary>
    /// IconPrefab makes a prefab with a RectTransform, an Image and an Animator. It serves the
    /// yokai icons and the eyeballs.
    /// </summary>
    static GameObject IconPrefab(string name) {
      GameObject icon = EngineHost.NewPrefab(name);
      icon.AddComponent<RectTransform>();
      icon.AddComponent<Image>();
      icon.AddComponent<Animator>();
      return icon;
    }
  }
}
