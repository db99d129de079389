/*
 * Builds a static registry of status effect entries from this object's children at Awake, where
 * each entry's slot is its child order, and creates effect instances from the prefabs in it.
 * MakeStatusEffect clones a prefab and stamps both the effect and each of its interactions with
 * registry slots found by GetIndex's linear prefab search. The array is static and shared by every
 * caller, so Awake must have run before any static method is used. The int constants name slots,
 * so they match effects only while the children stay in that order.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatusEffectIndex : MonoBehaviour
{
	/// <summary>
	/// Has no initializer, so it holds the default 0, the first child slot.
	/// </summary>
	public static int BLEEDING;
	private static StatusEffectEntry[] statusEffects;		// the statusEffects list
	
	public static int BLINDED = 1;
	public static int BUBBLED = 2;
	public static int CHARMED = 3;
	public static int CURSED = 4;
    public static int DEMON_FORM = 5;
    public static int ENVELOPED_IN_SMOKE = 6;
    public static int FREEZING = 7;
    public static int HASTED = 8;
    public static int HIRUNE = 9;
    public static int IMMOBILIZED = 10;
	public static int INEBRIATED = 11;
	public static int INVISIBLE = 12;
	public static int IRON_MAIDEN = 13;
    public static int LATERNIZED = 14;
	public static int MEDITATION = 15;
	public static int NIGHTMARES = 16;
	public static int NOPPERABOU = 17;
	public static int ON_FIRE = 18;
	public static int PACIFIED = 19;
	public static int PARALYZED = 20;
	public static int PASSWALL = 21;
	public static int POISONED = 22;
	public static int PROTECTED = 23;
	public static int SHINIGAMI_MASK = 24;
	public static int SILENCED = 25;
	public static int SLEEP = 26;
	public static int SPRINTING = 27;
	public static int SUMMONED = 28;
	public static int TERRIFIED = 29;
	public static int UMBRELLIZED = 30;
	public static int VAPORIZED = 31;
	public static int TOFU_DEFENSE = 32;
	public static int LIVER_POWDER = 33;
	public static int SYNCHRO_STRIKE_CHARGING = 34;
	public static int GRAVE_DIGGER = 35;
	
	void Awake ()
	{
		int length = transform.childCount;
		// A new array replaces any earlier one, so the most recent Awake decides the registry.
		statusEffects = new StatusEffectEntry[length];							// setting the array to the correct length

		for(int i = 0; i < length; i++)											// For each child
		{
			// A child without a StatusEffectEntry gives null here, and setting index on the next
			// line then throws.
			statusEffects[i] = transform.GetChild(i).GetComponent<StatusEffectEntry>(); // Find reference to the statusEffectEntry
			statusEffects[i].index = i;											// Set the index
		}
	}
	
	/// <summary>
	/// The clone is placed at the origin; a prefab missing from the registry gets index -1, and so
	/// does any interaction whose target prefab is missing.
	/// </summary>
	public static StatusEffect MakeStatusEffect(Object prefab)
	{
		GameObject statusEffect = (GameObject) Instantiate(prefab, Vector3.zero, Quaternion.identity);
		StatusEffect s = statusEffect.GetComponent<StatusEffect>();
		s.index = GetIndex(prefab);
		
		foreach(StatusEffect.Interaction interaction in s.interactions)
			interaction.index = GetIndex(interaction.statusEffect);
		
		return s;
	}
	
	/// <summary>
	/// The index must lie between 0 and the child count minus one, or the array access throws.
	/// </summary>
	public static StatusEffect MakeStatusEffect(int index)
	{
		return MakeStatusEffect(statusEffects[index].prefab);
	}
	
	public static int GetIndex(Object prefab)
	{
		for(int i = 0; i < statusEffects.Length; i++)
			if(statusEffects[i].prefab == prefab)
				return i;
		
		return -1;
	}
	
	/// <summary>
	/// Creates, applies, processes one turn, unapplies and destroys each registered effect in turn
	/// against the same actor.
	/// </summary>
	public static void TestLogMessages(Actor actor)
	{
		foreach(StatusEffectEntry statusEffectEntry in statusEffects)
		{
			StatusEffect statusEffect = MakeStatusEffect(statusEffectEntry.prefab);
			statusEffect.SetActor(actor);
			statusEffect.TestApply();
			statusEffect.TestProcessTurn();
			statusEffect.TestUnapply();
			Destroy(statusEffect.gameObject);
		}
	}
}
