// InGameScene's progression panels: the character sheet (Powers, the same panel as in character
// creation), the menu button that opens it, the dialogue that picks a hidden ability to unlock, and
// the hunt's ending, where the eyes stare and the captured yokai shows before the mortuary.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Start {
  public static partial class Scenes {
    static void ProgressionPanels(Transform hud, UI ui) {
      PowersPanel(hud);
      // The sheet's ability toggles are named apart from the HUD's ability buttons.
      Transform powers = hud.GetComponentInChildren<Powers>(true).abilityBox;
      for (int i = 0; i < powers.childCount; i++) powers.GetChild(i).name = "Power" + i;
      Make.Button("ShowPowers", ui.quitButton.transform.parent, () => ui.HandleInput("showPowers"));

      GameObject container;
      DisablerHat hat = Hat("SkillSelection", hud, out container);
      SkillSelectionDialogue dialogue = hat.gameObject.AddComponent<SkillSelectionDialogue>();
      dialogue.abilityBox = Make.Ui("SkillBox", container.transform).AddComponent<ToggleGroup>();
      for (int i = 0; i < 3; i++) {
        GameObject toggle = Make.Ui("Skill" + i, dialogue.abilityBox.transform);
        toggle.AddComponent<Image>();
        toggle.AddComponent<Toggle>();
      }
      dialogue.abilityName = Make.Text("SkillName", container.transform);
      dialogue.abilityDescription = Make.Text("SkillDescription", container.transform);
      Make.Button("UnlockSkill", container.transform, () => { dialogue.UnlockAbility(); hat.Toggle(); });

      SummonRitualComplete ritual = Make.Ui("SummonRitual", hud).AddComponent<SummonRitualComplete>();
      EyeballThing thing = ritual.eyeballThing = Eyeballs("RitualEyes", ritual.transform);
      thing.onComplete.AddListener(ritual.ShowYokai);
      ritual.yokaiPanel = Make.Ui("RitualYokaiPanel", ritual.transform);
      ritual.yokaiPanel.AddComponent<CanvasGroup>();
      ritual.iconPanel = Make.Ui("RitualIconPanel", ritual.yokaiPanel.transform);
      ritual.iconPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(600, 100);
      ritual.yokaiIcon = IconPrefab("RitualYokaiIcon");
    }
  }
}
