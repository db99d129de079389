using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// The actor's actions: slot 0 is the basic attack, slots 1.. the abilities. The prefabs are
/// instantiated under the actor, and the abilities' levels and cooldowns are saved with it.
/// Cooldowns count down at the end of each of the actor's turns.
/// </summary>
public class ActionPool : MonoBehaviour, IPersistent, TurnExecutor.ITurnListener {
	public const int ATTACK = 0;

	public AnimatedAction[] actions;
	public UnityEvent onActionsUpdated = new UnityEvent();

	private AnimatedAction[] instances;

	void Awake () {
		instances = new AnimatedAction[actions.Length];
		for (int i = 0; i < actions.Length; i++) {
			if (actions[i] == null) {
				continue;
			}
			AnimatedAction instance = Instantiate<AnimatedAction>(actions[i], Vector3.zero, Quaternion.identity);
			instance.transform.SetParent(transform, false);
			instance.actionPool = this;
			instance.actionIndex = i;
			AbilityAction abilityAction = instance as AbilityAction;
			if (abilityAction != null) {
				abilityAction.SetTrigger("Ability" + i);
			}
			instances[i] = instance;
		}
	}

	/// <summary>
	/// Always the same instance for a slot; null for an empty slot.
	/// </summary>
	public AnimatedAction GetAction (int index) {
		return instances[index];
	}

	/// <summary>
	/// Abilities of slots 1.., locked ones included: GetAbilities()[i] belongs to GetAction(i + 1).
	/// </summary>
	public Ability[] GetAbilities () {
		Ability[] abilities = new Ability[instances.Length - 1];
		for (int i = 1; i < instances.Length; i++) {
			abilities[i - 1] = instances[i].GetComponent<Ability>();
		}
		return abilities;
	}

	public AnimatedAction[] GetInstantiatedActions () {
		return instances;
	}

	public void SaveToDictionary (Dictionary<string, object> dictionary) {
		foreach (AnimatedAction instance in instances) {
			AbilityAction abilityAction = instance as AbilityAction;
			if (abilityAction != null) {
				abilityAction.Save(dictionary);
			}
		}
	}

	public void LoadFromDictionary (Dictionary<string, object> dictionary) {
		foreach (AnimatedAction instance in instances) {
			AbilityAction abilityAction = instance as AbilityAction;
			if (abilityAction != null) {
				abilityAction.Load(dictionary);
			}
		}
	}

	public int Priority {
		get { return 0; }
	}

	public void TurnAction () {
		bool changed = false;
		foreach (Ability ability in GetAbilities()) {
			if (ability.activeCooldown > 0) {
				ability.activeCooldown--;
				changed = true;
			}
		}
		if (changed) {
			onActionsUpdated.Invoke();
		}
	}
}
