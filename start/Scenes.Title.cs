// The title menu: its buttons, the overwrite dialogue and the options panel with the control mapper.
using Garravex;
using Rewired.UI.ControlMapper;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Start {
  public static partial class Scenes {
    /// <summary>
    /// Each menu button reports to menu.HandleButton with a string; note that the mortuary button
    /// sends "morgue". The options button is created without an action, and its listener is added
    /// once the options panel exists.
    /// </summary>
    static void TitleMenu() {
      Basics();
      Persistent();
      GameObject canvas = Make.Ui("TitleCanvas", null);
      TitleMenu menu = canvas.AddComponent<TitleMenu>();
      menu.version = Make.Text("Version", canvas.transform);
      menu.newGameButton = LabelledButton("NewGame", canvas.transform, "title_new_game", () => menu.HandleButton("new game"));
      menu.continueButton = LabelledButton("Continue", canvas.transform, "title_continue", () => menu.HandleButton("continue"));
      menu.mortuaryButton = LabelledButton("Mortuary", canvas.transform, "title_mortuary", () => menu.HandleButton("morgue"));
      Button optionsButton = LabelledButton("Options", canvas.transform, "title_options", null);
      menu.exitButton = LabelledButton("Exit", canvas.transform, "title_exit", () => menu.HandleButton("exit"));

      GameObject dialogue;
      // The out parameter gives the dialogue's container, and the question and both answer buttons
      // go inside it.
      menu.newGameConirmationDialogue = Hat("NewGameConfirmation", canvas.transform, out dialogue);
      Label("OverwriteQuestion", dialogue.transform, "title_overwrite_question");
      // Confirming erases the current game and toggles the dialogue, then makes the same
      // HandleButton("new game") call that the New Game button makes.
      LabelledButton("ConfirmNewGame", dialogue.transform, "title_overwrite_yes", () => {
        menu.EraseCurrentGame();
        menu.newGameConirmationDialogue.Toggle();
        menu.HandleButton("new game");
      });
      LabelledButton("CancelNewGame", dialogue.transform, "title_overwrite_no", () => menu.newGameConirmationDialogue.Toggle());

      DisablerHat optionsHat = OptionsPanel(canvas.transform);
      // The options button's own GameObject is passed to Toggle.
      optionsButton.onClick.AddListener(() => optionsHat.Toggle(optionsButton.gameObject));
    }

    /// The options panel ("OptionsScreen", as ControllerMapperExtension finds it) and the control mapper.
    /// Showing it runs Options.Init; hiding it saves the settings.
    public static DisablerHat OptionsPanel(Transform parent) {
      // Showing the hat calls Options.Init and hiding it calls SaveChanges, so these listeners are
      // added before any control is built.
      GameObject panel;
      DisablerHat hat = Hat("OptionsScreen", parent, out panel);
      Options options = hat.gameObject.AddComponent<Options>();
      hat.onShow.AddListener(options.Init);
      hat.onHide.AddListener(options.SaveChanges);

      options.bgmSlider = Slider("BgmSlider", panel.transform, options.BgmSliderChanged);
      options.sfxSlider = Slider("SfxSlider", panel.transform, options.SfxSliderChanged);

      ToggleButtonGroup onOff = Make.Add<ToggleButtonGroup>("DpadOnOff", panel.transform);
      // The toggles pass fixed codes: on is 1 and off is 0, left is 0 and right is 1, and English
      // is 0, Japanese 1 and Russian 2.
      options.dpadOn = Toggle("DpadOn", onOff, "options_on", () => options.DpadOnOffChanged(1));
      options.dpadOff = Toggle("DpadOff", onOff, "options_off", () => options.DpadOnOffChanged(0));
      options.dpadPositionGroup = Make.Ui("DpadPosition", panel.transform);
      ToggleButtonGroup side = options.dpadPositionGroup.AddComponent<ToggleButtonGroup>();
      options.dpadLeft = Toggle("DpadLeft", side, "options_left", () => options.DpadChanged(0));
      options.dpadRight = Toggle("DpadRight", side, "options_right", () => options.DpadChanged(1));
      options.dpadSizeGroup = Make.Ui("DpadSize", panel.transform);
      options.dpadSizeSlider = Slider("DpadSizeSlider", options.dpadSizeGroup.transform, options.DpadSizeSliderChanged);
      options.dpadSpacingGroup = Make.Ui("DpadSpacing", panel.transform);
      options.dpadSpacingSlider = Slider("DpadSpacingSlider", options.dpadSpacingGroup.transform, options.DpadSpacingSliderChanged);

      options.languageDelimiter = Make.Ui("LanguageDelimiter", panel.transform);
      ToggleButtonGroup language = Make.Add<ToggleButtonGroup>("Language", panel.transform);
      options.languageEnglish = Toggle("English", language, "options_english", () => options.LanguageChanged(0));
      options.languageJapanese = Toggle("Japanese", language, "options_japanese", () => options.LanguageChanged(1));
      options.languageRussian = Toggle("Russian", language, "options_russian", () => options.LanguageChanged(2));

      options.controlsGroup = Make.Ui("ControlsGroup", panel.transform);
      // The options panel is toggled before the control mapper is opened.
      LabelledButton("Controls", options.controlsGroup.transform, "options_controls", () => {
        hat.Toggle();
        options.OpenControlMapper();
      });
      options.resetButtonGroup = Make.Ui("ResetGroup", panel.transform);
      LabelledButton("ResetData", options.resetButtonGroup.transform, "options_reset", options.ResetData);

      options.cloudSaveDelimiter = Make.Ui("CloudSaveDelimiter", panel.transform);
      options.cloudSaveGroup = Make.Ui("CloudSaveGroup", panel.transform);
      CloudSave cloud = options.cloudSaveGroup.AddComponent<CloudSave>();
      cloud.enableGroup = Make.Ui("EnableCloud", cloud.transform);
      cloud.disableGroup = Make.Ui("DisableCloud", cloud.transform);
      cloud.accountLabel = Make.Text("Account", cloud.disableGroup.transform);
      LabelledButton("CloseOptions", panel.transform, "options_close", () => hat.Toggle());

      // Rewired's bindings screen; its window is shown while it is open.
      GameObject mapperObject = Make.Ui("ControlMapper", parent);
      ControlMapper mapper = mapperObject.AddComponent<ControlMapper>();
      ControllerMapperExtension extension = mapperObject.AddComponent<ControllerMapperExtension>();
      extension.english = new LanguageData();
      extension.japanese = new LanguageData();
      extension.russian = new LanguageData();
      GameObject window = Make.Ui("ControlMapperWindow", mapperObject.transform);
      window.SetActive(false);
      // The ControlsDone button calls mapper.Close, and the ScreenClosedEvent handler below then
      // hides the window again.
      extension.focusOnOpen = LabelledButton("ControlsDone", window.transform, "options_close", mapper.Close).gameObject;
      mapper.ScreenOpenedEvent += () => window.SetActive(true);
      mapper.ScreenClosedEvent += () => window.SetActive(false);
      return hat;
    }

    /// A DisablerHat, hidden at first, whose first child is the container it shows and hides.
    static DisablerHat Hat(string name, Transform parent, out GameObject container) {
      // The container is taken as the first child of the hat object.
      GameObject go = Hat(name, parent, true);
      container = go.transform.GetChild(0).gameObject;
      return go.GetComponent<DisablerHat>();
    }

    /// A text that shows the string of the key in the current language, and follows language changes.
    static Text Label(string name, Transform parent, string key) {
      Text text = Make.Text(name, parent);
      text.gameObject.AddComponent<LocalizationListener>().localizationChanged.AddListener(
        () => text.text = LocalizationManager.instance.GetLocalizedValue(key));
      return text;
    }

    static Button LabelledButton(string name, Transform parent, string key, UnityAction onClick) {
      // The label is a child of the button, named after it with "Label" appended, for example
      // "NewGameLabel".
      Button button = Make.Button(name, parent, onClick);
      Label(name + "Label", button.transform, key);
      return button;
    }

    static Slider Slider(string name, Transform parent, UnityAction<float> onChanged) {
      Slider slider = Make.Ui(name, parent).AddComponent<Slider>();
      slider.onValueChanged.AddListener(onChanged);
      return slider;
    }

    /// A ToggleButton of the group: a button with an animator and the click sound.
    static ToggleButton Toggle(string name, ToggleButtonGroup group, string key, UnityAction onToggled) {
      // The button is made without a click action and under the group's transform; the toggle's
      // onToggled event carries the action instead.
      Button button = LabelledButton(name, group.transform, key, null);
      button.gameObject.AddComponent<Animator>();
      button.gameObject.AddComponent<AudioFeedback>();
      ToggleButton toggle = button.gameObject.AddComponent<ToggleButton>();
      toggle.toggleGroup = group;
      // A fresh event with the single given listener.
      toggle.onToggled = new UnityEvent();
      toggle.onToggled.AddListener(onToggled);
      return toggle;
    }
  }
}
