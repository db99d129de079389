/*
 * Character window panel for one actor's stats and abilities, filled whenever the "show powers"
 * event arrives. ShowPowers writes the stat texts, turns on one toggle under abilityBox per
 * ability marked showInPowers and selects the first. Each toggle then calls SelectAbility, which
 * sets abilityIndex and abilityLevel and hands off to AbilityLevelSelected to draw name, costs,
 * description and upgrade requirements. The abilities, toggles and prevStates arrays built by
 * ShowPowers are used by every later method, so it must run before them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System.Collections;
using Rewired;
using Rewired.ControllerExtensions;

public class Powers : MonoBehaviour
{
	public Image yokaiIcon;
	public Text yokaiName;
	public Text yokaiLevel;
	public Text pointsLabel;
	public Text pointsValue;

	public Slider hpBar;
	public Slider spBar;
	public Text attackText;
	public Text defenseText;
	public Text evasionText;
	public Text speedText;
	public Text toHitText;
	public Text movementSpeedText;

	public Text abilityName;
	public CostPanel costPanel;
	public Text abilityDescription;
	public Text minLevelText;

	public Transform abilityBox;
	public GameObject abilityButton;

	public Transform levelBox;
	public GameObject levelButton;

	public Text levelPointsText;

	public Text shortcutText;

	

	public Button upgradeButton;
	public Button closeButton;

	private Ability[] abilities;
	private int abilityIndex = 0;
 	private int actorLevel;
	private int abilityPoints;
 	/// <summary>
 	/// One flag per ability recording whether its toggle was last seen on, so a toggle that reports
 	/// on again does not reselect the ability.
 	/// </summary>
 	private bool[] prevStates;
	private bool inGame;
	private DisablerHat disablerHat;
	private int abilityLevel;

	public UnityEvent abilitySelected;
 
	private Toggle[] toggles;

	public AbilityLevelButton[] levels;

	private Player player;

	public GameObject noPowers;
	public GameObject abilityLevelHintLeft;
	public GameObject abilityLevelHintRight;

	void Awake()
	{
		disablerHat = GetComponent<DisablerHat>();
		player = ReInput.players.GetPlayer(0);
	}

    void OnEnable()
    {
		EventManager.StartListening("show powers", ShowPowers);
		EventManager.StartListeningOneArg("ability unlocked", AbilityUnlockedListener);
    }

	void OnDisable()
	{
		EventManager.StopListening("show powers", ShowPowers);
		EventManager.StopListeningOneArg("ability unlocked", AbilityUnlockedListener);
	}

	void AbilityUnlockedListener(object unlockedAbilityIndexObject)
	{
		int unlockedAbilityIndex = (int)unlockedAbilityIndexObject;
		Ability ability = AbilityIndex.GetAbilityInfo(unlockedAbilityIndex).animatedAction.GetComponent<Ability>();
		// The unlocked ability's icon replaces the one on the toggle at abilityIndex, the slot
		// selected now.
		toggles[abilityIndex].GetComponent<Image>().sprite = ability.GetComponent<SpriteRenderer>().sprite;
		string eventName = "ability unlock";
		var dict = new Dictionary<string, object>();
		dict.Add("hidden ability index", abilityIndex);
		dict.Add("unlocked ability index", unlockedAbilityIndex);
		EventManager.TriggerEvent(eventName, dict);
		// Unlocking spends one point, and reselecting with afterUpgrade true refreshes the upgrade
		// button and the level display.
		abilityPoints--;
		pointsValue.text = abilityPoints.ToString();
		SelectAbility(abilityIndex, true);        
	}

	public void SwitchAbilityLevel(float dir)
	{
		if (!abilities[abilityIndex].upgradable) return;
		// Level wraps in 0 to MAX_LEVEL: with a MAX_LEVEL of 2, up from 2 gives 0 and down from 0
		// gives 2. levels is indexed by this level, so it needs MAX_LEVEL + 1 entries.
		abilityLevel = abilityLevel < 0 ? 0 : abilityLevel;
		if (dir > 0) 
		{
			abilityLevel = (abilityLevel + 1) % (Ability.MAX_LEVEL + 1);
		}
		else if (dir < 0)
		{
			abilityLevel--;
			if (abilityLevel < 0) abilityLevel = Ability.MAX_LEVEL;
		}
		levels[abilityLevel].onClicked.Invoke(levels[abilityLevel].level);
	}

    void ShowPowers(Dictionary<string, object> dict)
    {
		var actor = (Actor)dict["actor"];
		var yokaiType = YokaiIndex.yokai[actor.yokaiIndex];
		yokaiIcon.sprite = yokaiType.icon;
		yokaiName.text = RussianHorror.GetCase(yokaiType.yokaiName);
		actorLevel = actor.characterProgression.level;
		yokaiLevel.text = LocalizationManager.instance.GetLocalizedValue("char_window_lvl_label") + (actorLevel + 1);
		abilityPoints = (int)dict["points"];

		// Only the presence of the "inGame" key matters. Outside the game, level and points are
		// hidden and HP and SP appear as text; in game the bars are hidden and disablerHat's
		// onHide fires "resume".
		inGame = dict.ContainsKey("inGame");
		if (!inGame)
		{
			yokaiLevel.gameObject.SetActive(false);
			pointsLabel.gameObject.SetActive(false);
			pointsValue.gameObject.SetActive(false);
			disablerHat.onHide.RemoveListener(ResumeGame);
			hpBar.GetComponentInChildren<Text>().text = actor.stats.hp.currentValue + " hp";
			spBar.GetComponentInChildren<Text>().text = actor.stats.sp.currentValue + " sp";
		}
		else
		{
			hpBar.gameObject.SetActive(false);
			spBar.gameObject.SetActive(false);
			pointsValue.text = abilityPoints.ToString();
			disablerHat.onHide.AddListener(ResumeGame);
		}
		var stats = actor.stats;
		attackText.text = stats.damage.AsString() + BonusToString(stats.bonusDamage);
		defenseText.text = actor.stats.armour + BonusToString(stats.bonusArmour);
		evasionText.text = actor.stats.evasion + BonusToString(stats.bonusEvasion);
		speedText.text = actor.stats.speed + BonusToString(stats.bonusSpeed);
		toHitText.text = actor.stats.toHit + BonusToString(stats.bonusToHit);
		movementSpeedText.text = actor.stats.movementCost + BonusToString(stats.bonusMovementCost);

        // Every slot is hidden and unchecked first, so slots left from an actor with more
        // abilities stay hidden.
        for (int i = abilityBox.childCount - 1; i >= 0; i--)
        {
			GameObject child = abilityBox.GetChild(i).gameObject;
			child.SetActive(false);
			child.GetComponent<Toggle>().isOn = false;
        }
 
		abilities = actor.actionPool.GetAbilities();
		var group = abilityBox.GetComponent<ToggleGroup>();
		int front = System.Array.FindIndex(abilities, a => a.showInPowers);

		prevStates = new bool[abilities.Length];
		toggles = new Toggle[abilities.Length];
		// buttonIndex counts only shown abilities, so child slots are packed while toggles keeps
		// ability indices and stays null for hidden ones; abilityBox needs a child per shown
		// ability.
		int buttonIndex = 0;
        for (int i = 0; i < abilities.Length; i++)
        {
			if (!abilities[i].showInPowers) continue;
 			GameObject button = abilityBox.GetChild(buttonIndex++).gameObject;
			button.SetActive(true);
			button.GetComponent<Image>().sprite = abilities[i].GetComponent<SpriteRenderer>().sprite;
			var toggle = button.GetComponent<Toggle>();
			toggles[i] = toggle;
            // front is the first shown ability, so its toggle is switched on here and it is
            // selected further down.
            if (i == front)
            {
                toggle.isOn = true;
                prevStates[i] = true;
            }
			toggle.group = group;
            // Copy of i for the closure; listeners are cleared first so repeated showings do not
            // pile handlers on the reused toggles.
            int index = i;
			toggle.onValueChanged.RemoveAllListeners();
			toggle.onValueChanged.AddListener(delegate (bool isOn)
			{
                if (isOn)
                {
                    if (!prevStates[index])
                    {
						prevStates[index] = true;
						SelectAbility(index);
						abilitySelected.Invoke();
                    }
                }
                else
                {
                    prevStates[index] = false;
                }
			});

        }

		// front is the first shown ability. Below zero means the actor has no shown abilities at
		// all.
		if (front < 0)
		{
			noPowers.SetActive(true);
			abilityLevelHintLeft.SetActive(false);
			abilityLevelHintRight.SetActive(false);
			abilityName.text = string.Empty;
			for (int i = 0; i < levels.Length; i++)
			{
				levels[i].gameObject.SetActive(false);
			}
			minLevelText.text = string.Empty;
			levelPointsText.text = string.Empty;
			shortcutText.text = string.Empty;
			abilityDescription.text = string.Empty;
			upgradeButton.gameObject.SetActive(false);
			costPanel.SetCosts(0, 0, 0);
			SendMessage("PutOn", false);
			EventSystem.current.SetSelectedGameObject(closeButton.gameObject);
			return;
		}
		noPowers.SetActive(false);
 		upgradeButton.gameObject.SetActive(true);
		// SelectAbility is called directly since the first toggle was switched on before its new
		// listener was attached.
		EventSystem.current.SetSelectedGameObject(toggles[front].gameObject);
		SelectAbility(front); 
        SendMessage("PutOn", false);
    }

    private string BonusToString(int bonus)
    {
        // Zero and positive bonuses get a plus sign: 3 gives "(+3)", 0 gives "(+0)", -2 gives
        // "(-2)".
        if (bonus < 0)
        {
			return string.Format("({0})", bonus);
        }
        return string.Format("(+{0})", bonus);
    }

    void SelectAbility(int index, bool afterUpgrade = false)
    {
		abilityIndex = index;
		var ability = abilities[index];
		abilityName.text = ability.abilityName;
		abilityLevel = ability.level;
 		int nextLevel = abilityLevel + 1;
		// By C# precedence this reads (not upgradable and not unlockable) or past MAX_LEVEL or
		// outside the game.
		if (!ability.upgradable && !ability.unlockable || nextLevel > Ability.MAX_LEVEL || !inGame)
		{
			upgradeButton.gameObject.SetActive(false);
		}
		else
		{
			upgradeButton.gameObject.SetActive(true);
			// Shown but only clickable when the actor meets the next level's minimum and has a
			// point to spend.
			upgradeButton.interactable = actorLevel >= ability.actorMinLevel[nextLevel] && abilityPoints > 0;
		}
		for (int i = 0; i < levels.Length; i++)
		{
			levels[i].gameObject.SetActive(ability.upgradable);
		}
 		for (int i = 0; i < levels.Length; i++)
		{
			// Levels up to the current one are filled: at level 1, buttons 0 and 1 are filled and
			// the rest empty.
			levels[i].SetEmpty(i > abilityLevel);
		}
 		abilityLevelHintLeft.SetActive(ability.upgradable);
 		abilityLevelHintRight.SetActive(ability.upgradable);
		AbilityLevelSelected(abilityLevel, afterUpgrade);
    }

	public void AbilityLevelSelected(int selectedLevel, bool afterUpgrade)
	{
		// A negative level is read as 0 for the per-level array lookups, while the name suffix and
		// the MAX_LEVEL check use the raw value.
		int actualLevel = selectedLevel < 0 ? 0 : selectedLevel;
		if (selectedLevel == Ability.MAX_LEVEL && afterUpgrade)
		{
			StartCoroutine(AnimateLevels());
		}
		else
		{		
			for (int i = 0; i < levels.Length; i++)
			{
				levels[i].SetSelected(i == actualLevel);
			}
		}

		var ability = abilities[abilityIndex];
		abilityName.text = ability.abilityName;
		if (selectedLevel > 0) abilityName.text += " +" + selectedLevel;
		costPanel.SetCosts(ability.hpCost[actualLevel], ability.cost[actualLevel], ability.cooldown[actualLevel]);
		abilityDescription.text = ability.description + "\n\n" + ability.levelSpecific[actualLevel];
 
		int currentLevel = ability.level;
		// Requirements appear only in game for an upgradable ability below MAX_LEVEL. Unmet
		// numbers turn red, and the actor level is shown plus one: a stored minimum of 4 reads as
		// 5.
		if (currentLevel == Ability.MAX_LEVEL || !ability.upgradable || !inGame)
		{
			minLevelText.gameObject.SetActive(false);
			levelPointsText.gameObject.SetActive(false);
		}
		else
		{
			minLevelText.gameObject.SetActive(true);
			levelPointsText.gameObject.SetActive(true);
			int nextLevel = currentLevel + 1;
			int minLevel = ability.actorMinLevel[nextLevel];
			minLevelText.text = LocalizationManager.instance.GetLocalizedValue("char_window_min_level_label") + ShowNumber(minLevel + 1, minLevel > actorLevel);
			levelPointsText.text = LocalizationManager.instance.GetLocalizedValue("char_window_upgr_cost_label") + ShowNumber(1, abilityPoints < 1);
		}
		if (inGame)
		{
			shortcutText.gameObject.SetActive(true);
			shortcutText.text = LocalizationManager.instance.GetLocalizedValue("ability_shortcut_label") + string.Format("<color=#00ff00>{0}</color>", GetKeyForAction(UI.CODES[abilityIndex]));
		}
		else
		{
			shortcutText.gameObject.SetActive(false);
		}
	}

	private string GetKeyForAction(int actionId)
	{
		// Returns the element name of the first keyboard map for the action that has a real key,
		// skipping maps in the D-pad category opposite the Persistence.dpad setting and actions
		// ReInput does not know; otherwise "Unassigned".
		foreach (var map in player.controllers.maps.ButtonMapsWithAction(ControllerType.Keyboard, actionId, true))
		{
			if (Persistence.dpad == (int)Directional.RIGHT && map.controllerMap.categoryId == RewiredConsts.Category.DEFAULT_MAP_DPAD_LEFT || Persistence.dpad == (int)Directional.LEFT && map.controllerMap.categoryId == RewiredConsts.Category.DEFAULT_MAP_DPAD_RIGHT) continue;
			var action = ReInput.mapping.GetAction(map.actionId);
			if (action == null) continue;
			if (map.keyCode == KeyCode.None) continue;
			return map.elementIdentifierName;
		}
		return "Unassigned";
	}

	public void AbilityLevelSelected(int level)
	{
		AbilityLevelSelected(level, false);
	}

	IEnumerator AnimateLevels()
	{
		// Clears all level buttons, lights them one by one 0.05 seconds apart, then turns all but
		// the last off, leaving only the top level selected.
		for (int i = 0; i < levels.Length; i++)
		{
			levels[i].SetSelected(false);
		}
		yield return new WaitForSeconds(0.01f);
        for (int i = 0; i < levels.Length; i++)
        {
			yield return new WaitForSeconds(0.05f);
			levels[i].SetSelected(true);
        }
		yield return new WaitForSeconds(0.01f);
        for (int i = 0; i < levels.Length - 1; i++)
        {
			yield return new WaitForSeconds(0.05f);
			levels[i].SetSelected(false);
		}

    }


	public void FocusOnUpgrade()
	{
		if (upgradeButton.IsActive() && upgradeButton.interactable)
		{
			EventSystem.current.SetSelectedGameObject(upgradeButton.gameObject);
		}
	}

	public void Upgrade()
	{
		// An ability without HiddenAbility, or with an unlocked one, is upgraded through "ability
		// upgrade" and costs a point here; a locked hidden ability fires "ability selection" with
		// its action pool and spends nothing here.
		HiddenAbility ha = abilities[abilityIndex].GetComponent<HiddenAbility>();
		if (ha == null || ha.IsUnlocked())
		{
			EventManager.TriggerEventOneArg("ability upgrade", abilityIndex);
			abilityPoints--;
			pointsValue.text = abilityPoints.ToString();
			SelectAbility(abilityIndex, true);
		}
		else
		{
			EventManager.TriggerEventOneArg("ability selection", ha.actionPool);
		}
	}

	public void FocusOnSelected()
	{
		foreach (var toggle in toggles)
		{
			if (toggle != null && toggle.isOn)
			{
				EventSystem.current.SetSelectedGameObject(toggle.gameObject);
				break;
			}
		}
	}

	private string ShowNumber(int number, bool red)
	{
        if (red)
        {
			return string.Format("<color=#ff0000>{0}</color>", number);
		}
		return number.ToString();
	}

	private void ResumeGame()
	{
		EventManager.TriggerEvent("resume", null);
	}
}
