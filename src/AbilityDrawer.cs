/*
 * Builds the column of ability buttons from an ability array, colours each one by cooldown, SP
 * cost and current SP, and wires click and long-press to events. ShowAbilities redraws everything
 * on "ability update". UpdateAbilityIcons stores new SP and redraws from the last array. Buttons
 * are pooled children, set up once in Awake and reused on every redraw.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections.Generic;

public class AbilityDrawer : MonoBehaviour {

	public GameObject abilityButton;
	public Sprite[] abilityButtonSprites;
	public Color disabledIconColor;
	public bool disableInput;
	public Sprite[] hints;

	/// <summary>
	/// Action index per ability position; -1 where that ability is not learned (level below 0).
	/// </summary>
	private int[] abilityIndices;
	private List<AbilityButton> buttons;
	private AbilityButton currentButton;
	private object abilitiesObject;
	private int playerSp;

	void Awake() {
		abilityIndices = new int[5];
		for(int i = 0; i < 5; i++) {
			abilityIndices[i] = -1;
		}

		buttons = new List<AbilityButton>();
		// The first Pile.SIZE children become the pool, so that many children must carry
		// AbilityButton. All of them stay hidden until ShowAbilities runs.
		for(int i = 0; i < Pile.SIZE; i++) {
			currentButton = transform.GetChild(i).GetComponent<AbilityButton>();
			currentButton.longPress.onExit.AddListener(() => {
				EventManager.TriggerEventNoArgs("explain zilch");
			});
			currentButton.longPress.onRelease.AddListener(() => {
				EventManager.TriggerEventNoArgs("explain zilch");
			});
			
			buttons.Add(currentButton);
			currentButton.gameObject.SetActive(false);
		}
	}

	void OnEnable() {
		EventManager.StartListeningOneArg("ability update", new UnityAction<object>(ShowAbilities));
		EventManager.StartListeningOneArg("mp", new UnityAction<object>(UpdateAbilityIcons));
		EventManager.StartListeningOneArg("try to use ability", new UnityAction<object>(TryToUseAbilityListener));
		EventManager.TriggerEventNoArgs("trigger mp update");
	}

	void OnDisable() {
		EventManager.StopListeningOneArg("ability update", new UnityAction<object>(ShowAbilities));
		EventManager.StopListeningOneArg("mp", new UnityAction<object>(UpdateAbilityIcons));
		EventManager.StopListeningOneArg("try to use ability", new UnityAction<object>(TryToUseAbilityListener));
		if(EventManager.Exists()) {
			EventManager.TriggerEventNoArgs("explain zilch");
		}
	}

	void ShowAbilities(object abilitiesObject) {
		for(int i = 0; i < 5; i++) {
			abilityIndices[i] = -1;
		}

		Ability[] abilities = (Ability[])abilitiesObject;
		float startY = -32f;

		// count advances for every ability, so abilityIndices[k] matches abilities[k] even when
		// some are skipped. startY ends at 32 × (learned − 1), e.g. 64 for three.
		int count = 0;
		foreach(Ability ability in abilities) {
			if(ability.level >= 0) {
				startY += 32f;
				abilityIndices[count] = ability.GetComponent<AnimatedAction>().actionIndex;
			}
			count++;
		}

		GarravexAction railgunAction = null;

		// Listeners are cleared because this runs again on each SP change, and AddListener would
		// otherwise stack duplicates.
		foreach(AbilityButton button in buttons) {
			button.CancelInvoke();
			button.longPress.onClick.RemoveAllListeners();
			button.longPress.onLongPress.RemoveAllListeners();
		}

		int j = 0;
		// Walks the array backwards, stepping y down by 32. With three learned abilities the last
		// sits at 64 and the first at 0.
		for(int i = abilities.Length - 1; i >= 0; i--) {
			Ability ability = abilities[i];
			if(ability.level < 0) {
				continue;
			}

			currentButton = buttons[j++];

			currentButton.gameObject.SetActive(true);
			currentButton.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, startY);
			currentButton.icon.sprite = ability.GetComponent<SpriteRenderer>().sprite;
			// Upgradable abilities use the frame at level + 1; all others use the last sprite.
			if(ability.upgradable) {
				currentButton.frame.sprite = abilityButtonSprites[ability.level + 1];
			}
			else {
				currentButton.frame.sprite = abilityButtonSprites[abilityButtonSprites.Length - 1];
			}

			if(ability.activeCooldown > 0) {
				currentButton.icon.color = disabledIconColor;
				currentButton.cooldown.text = "" + ability.activeCooldown;
			}
			else {
				// Off cooldown, a cost above SP disables the icon. At exactly zero SP an
				// AuraRailgun action is also disabled, even if its cost fits.
				if(ability.cost[ability.level] > playerSp) {
					currentButton.icon.color = disabledIconColor;
				}
				else if(playerSp == 0) {
					railgunAction = ability.GetComponent<AnimatedAction>().action;
					if(railgunAction != null && railgunAction.GetType() == typeof(AuraRailgun)) {
						currentButton.icon.color = disabledIconColor;
					}
					else {
						currentButton.icon.color = Color.white;
					}
				}
				else {
					currentButton.icon.color = Color.white;
				}

				currentButton.cooldown.text = "";
			}

			// Copied into locals so each lambda keeps this iteration's values rather than the
			// shared currentButton.
			int abilityIndex = ability.GetComponent<AnimatedAction>().actionIndex;
			currentButton.longPress.onClick.AddListener(() => {
				EventManager.TriggerEventOneArg("use ability", abilityIndex);
			});

			
			int lvl = ability.level;
			Sprite icon = currentButton.icon.sprite;
			currentButton.longPress.onLongPress.AddListener(() => {
				string eventCode = "explain thing";
				Dictionary<string, object> args = new Dictionary<string, object>();
				args.Add("icon", icon);
				args.Add("title", ability.abilityName);
				args.Add("description", ability.description + "\n\n" + ability.levelSpecific[lvl]);
				// Cost triple for this level: HP cost, SP cost, cooldown.
				args.Add("cost", new int[]{ability.hpCost[lvl], ability.cost[lvl], ability.cooldown[lvl]});
				EventManager.TriggerEvent(eventCode, args);
			});

			startY -= 32f;
		}

		// Pool buttons beyond the learned count are hidden.
		for(; j < buttons.Count; j++) {
			buttons[j].gameObject.SetActive(false);
		}

		this.abilitiesObject = abilitiesObject;
	}

	void UpdateAbilityIcons(object spObject) {
		playerSp = ((Stat)spObject).currentValue;
		if(abilitiesObject != null) {
			ShowAbilities(abilitiesObject);
		}
	}

	 void TryToUseAbilityListener(object indexObject) {
		int index = (int)indexObject;
		// Only stored indices above 0 are forwarded; a slot holding -1 or 0 raises nothing.
		if(abilityIndices[index] > 0) {
			EventManager.TriggerEventOneArg("use ability", abilityIndices[index]);
		}
	}

}
