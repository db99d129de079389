using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Registry of the abilities that a hidden ability can borrow, built from the yokai roster: the
/// ability in slot s of yokai y's action pool has index y * 10 + s. The constants are the slots
/// of the yokai brains' own abilities.
/// </summary>
public static class AbilityIndex {
	// Hanya
	public const int SPIRIT_SHURIKEN = 1;
	public const int IRON_MAIDEN = 2;
	public const int SYPHON_SPIRIT = 3;
	public const int SHINIGAMI_MASK = 4;
	// Ittan-momen
	public const int ULTIMATE_BINDING = 1;
	public const int BINDING_OF_SILENCE = 2;
	public const int BINDING_OF_PEACE = 3;
	public const int WARP = 4;
	// Jorougumo
	public const int SPIN_WEB = 1;
	public const int POISON_KISS = 2;
	public const int CHARM = 3;
	public const int ENCHANTED_THREAD = 4;
	// Kamaitachi
	public const int HAMSTRING = 1;
	public const int LINGCHI = 2;
	public const int MEDICINE = 3;
	public const int TATSUMAKI = 4;
	// Kannushi
	public const int KI_ECHO = 1;
	public const int KI_STANCE = 2;
	public const int MASS_EXORCISM = 3;
	public const int KI_ARROW = 4;
	// Karakasa
	public const int TASTE = 1;
	public const int GLIDE = 2;
	public const int KAITEN = 3;
	public const int UMBRELLA_SHAPE = 4;
	// Karasu-tengu
	public const int KAZEKIRI = 1;
	public const int SMOKESCREEN = 2;
	public const int BLIND_SPOT = 3;
	public const int SYNCHRO_STRIKE = 4;
	// Kitsune
	public const int AURA_RAILGUN = 1;
	public const int AURA_BULLET = 2;
	public const int RECHARGE = 3;
	public const int AURA_BUBBLE = 4;

	public class AbilityInfo {
		public AnimatedAction animatedAction;
		public GameObject yokaiPrefab;
	}

	private static Dictionary<int, AbilityInfo> abilities;
	private static YokaiEntry[] roster;

	public static AbilityInfo GetAbilityInfo (int index) {
		return Abilities()[index];
	}

	/// <summary>
	/// -1 if the prefab is not in the registry.
	/// </summary>
	public static int FindIndex (AnimatedAction prefab) {
		foreach (KeyValuePair<int, AbilityInfo> entry in Abilities()) {
			if (entry.Value.animatedAction == prefab) {
				return entry.Key;
			}
		}
		return -1;
	}

	/// <summary>
	/// Up to three distinct indices to choose from, leaving out those the pool has unlocked.
	/// </summary>
	public static int[] RandomIndices (ActionPool pool) {
		List<int> candidates = new List<int>(Abilities().Keys);
		foreach (AnimatedAction action in pool.GetInstantiatedActions()) {
			HiddenAbility hiddenAbility = action as HiddenAbility;
			if (hiddenAbility != null) {
				candidates.Remove(hiddenAbility.GetAbilityIndex());
			}
		}
		List<int> indices = new List<int>();
		while (indices.Count < 3 && candidates.Count > 0) {
			int i = Random.Range(0, candidates.Count);
			indices.Add(candidates[i]);
			candidates.RemoveAt(i);
		}
		return indices.ToArray();
	}

	/// <summary>
	/// Built again whenever the roster changes. Hidden abilities themselves are left out.
	/// </summary>
	private static Dictionary<int, AbilityInfo> Abilities () {
		if (roster == YokaiIndex.yokai) {
			return abilities;
		}
		roster = YokaiIndex.yokai;
		abilities = new Dictionary<int, AbilityInfo>();
		foreach (YokaiEntry entry in roster) {
			ActionPool pool = entry.prefab == null ? null : entry.prefab.GetComponent<ActionPool>();
			if (pool == null) {
				continue;
			}
			for (int slot = 1; slot < pool.actions.Length; slot++) {
				AnimatedAction action = pool.actions[slot];
				if (action != null && action.GetComponent<HiddenAbility>() == null) {
					abilities.Add(entry.yokaiIndex * 10 + slot, new AbilityInfo() { animatedAction = action, yokaiPrefab = entry.prefab });
				}
			}
		}
		return abilities;
	}
}
