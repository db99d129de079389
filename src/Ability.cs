using UnityEngine;

/// <summary>
/// Data of one ability: level (-1 while locked), texts, and the per-level costs, cooldowns and
/// actor levels. The texts come from localization keys; the level texts are one template that the
/// ability's action fills for each level.
/// </summary>
public class Ability : MonoBehaviour {
	public const int MAX_LEVEL = 3;

	public int level;
	public int activeCooldown;

	public string abilityName;
	public string description;
	public string[] levelSpecific;
	public string abilityNameKey;
	public string descriptionKey;
	public string levelSpecificKey;

	public int[] cost;
	public int[] hpCost;
	public int[] cooldown;
	public int[] actorMinLevel;

	public bool upgradable;
	public bool unlockable;
	public bool showInPowers = true;

	void Awake () {
		UpdateText();
	}

	/// <summary>
	/// An ability with no name key (an empty hidden slot) keeps its texts.
	/// </summary>
	public void UpdateText () {
		if (abilityNameKey == null || abilityNameKey == string.Empty) {
			return;
		}
		abilityName = LocalizationManager.instance.GetLocalizedValue(abilityNameKey);
		description = LocalizationManager.instance.GetLocalizedValue(descriptionKey);
		string template = LocalizationManager.instance.GetLocalizedValue(levelSpecificKey);
		AbilityAction abilityAction = GetComponent<AbilityAction>();
		levelSpecific = new string[cost.Length];
		for (int i = 0; i < levelSpecific.Length; i++) {
			levelSpecific[i] = abilityAction.FillInTheBlanks(template, i);
		}
	}

	/// <summary>
	/// Copies the texts and numbers, level and cooldown included. The source is usually a prefab,
	/// so its texts are filled first.
	/// </summary>
	public void Copy (Ability other) {
		other.UpdateText();
		level = other.level;
		activeCooldown = other.activeCooldown;
		abilityName = other.abilityName;
		description = other.description;
		levelSpecific = other.levelSpecific;
		cost = other.cost;
		hpCost = other.hpCost;
		cooldown = other.cooldown;
		actorMinLevel = other.actorMinLevel;
		upgradable = other.upgradable;
		unlockable = other.unlockable;
		showInPowers = other.showInPowers;
	}
}
