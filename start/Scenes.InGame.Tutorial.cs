// InGameScene's tutorial: the script that runs the fixed first floor in tutorial mode (inactive until
// Game starts a tutorial), its touch icon, and the menu's finish button.
using UnityEngine;

namespace Start {
  public static partial class Scenes {
    static void TutorialPanel(Transform hud, UI ui, Game game) {
      GameObject go = Make.Ui("Tutorial", hud);
      go.SetActive(false);
      go.AddComponent<AnimationHelper>();
      Tutorial tutorial = go.AddComponent<Tutorial>();
      game.tutorial = tutorial;
      tutorial.ui = hud.gameObject;
      tutorial.menuButton = hud.Find("ShowMenu").GetComponent<UnityEngine.UI.Button>();
      tutorial.messageLog = game.messageLog;
      tutorial.dpadOptionGroup = Make.Ui("DpadOptions", hud);
      // Its pads are named by the dpad's side: the pad on the right goes with the drawers on the left.
      tutorial.directionalPadLeft = Pad(hud, "Right");
      tutorial.directionalPadRight = Pad(hud, "Left");
      tutorial.inventoryLeft = Column(ui.inventoryDrawerLeft);
      tutorial.groundLeft = Column(ui.interactionDrawerLeft);
      tutorial.inventoryRight = Column(ui.inventoryDrawerRight);
      tutorial.groundRight = Column(ui.interactionDrawerRight);
      tutorial.infoPanelLeft = ui.infoPanelLeft.GetComponent<InfoPanel>();
      tutorial.infoPanelRight = ui.infoPanelRight.GetComponent<InfoPanel>();
      tutorial.flickAnimationTime = 0.5f;
      tutorial.flickAnimationRest = 0.5f;
      tutorial.flickAnimationCurve = AnimationCurve.Linear(0, 0, 1, 1);
      tutorial.tutorialOmamori = Prefabs.tutorialOmamori;

      GameObject icon = EngineHost.NewPrefab("TouchIcon");
      icon.AddComponent<RectTransform>();
      icon.AddComponent<Animator>();
      icon.AddComponent<TouchIcon>();
      tutorial.touchIconPrefab = icon;

      ui.finishTutorialButton.onClick.AddListener(tutorial.FinishTutorial);
    }

    /// The tutorial unlocks a pad's buttons by Directional value in child order: left, right, the rest.
    static GameObject Pad(Transform hud, string side) {
      Transform pad = hud.Find("DirectionalPad" + side);
      Transform buttons = pad.GetChild(0);
      buttons.Find("Left" + side).SetSiblingIndex(0);
      buttons.Find("Right" + side).SetSiblingIndex(1);
      return pad.gameObject;
    }

    /// A drawer column's collapser; the tutorial limits the flicks of the whole column.
    static Collapser Column(CollapsibleDrawer drawer) {
      drawer.gameObject.AddComponent<FlickSubscriber>();
      return drawer.GetComponent<Collapser>();
    }
  }
}
