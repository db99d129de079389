/*
 * A summoned creature's brain: it only ever rests, takes its team from its creator's, and dies
 * once its turn count reaches its lifetime. Init and the "changed allegiance" listener apply the
 * same mapping from the creator's team to 3 or 4 and refresh the minimap colour. On death by a
 * living killer other than the creator, it logs a message and deals its stored damage to the
 * killer, credited to the creator. The creator index, damage, lifetime and count are saved and
 * loaded, so the link to the creator and the remaining lifetime survive a reload.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class HibikiBrain : MonsterBrain, IPersistent, TurnExecutor.ITurnListener
{
	private static string CREATOR_KEY = "creator";
	private static string DAMAGE_KEY = "damage";
	private static string LIFETIME_KEY = "lifetime";
	private static string COUNT_KEY = "count";

	public int Priority { get { return 500; } }

	/// <summary>
	/// Not set by Init; OnDied resolves it from creatorIndex on first need, so only the index has
	/// to be saved.
	/// </summary>
	private Actor creator;

	private int damage;

	private int lifetime;
	private int count;

	private int creatorIndex;

	public void Init(Actor creator, int damage, int lifetime)
	{
		this.damage = damage;
		this.lifetime = lifetime;

		team = creator.Team;
		creatorIndex = creator.actorIndex;

		// Creator team 0 becomes 3, and any other team becomes 4; for example, a creator on team 1
		// gives team 4.
		if (team == 0)
			team = 3;
		else
			team = 4;

		actor.visibility.UpdateMinimapSymbolColor();

		count = 0;
	}

	private void Start()
	{
		// Unsubscribed in OnDied, so the listener only runs while this creature lives.
		EventManager.StartListening("changed allegiance", ChangedAllegianceListener);
	}

	public override IAction GetAction()
	{
		return RestAction.defaultRest;
	}

	public override void OnDied(Actor killer, Attack.DamageSource damageSource)
	{
		// Lazy lookup through the level, since after loading only creatorIndex is known.
		if (creator == null && creatorIndex >= 0)
			creator = actor.game.level.GetActorByIndex(creatorIndex);

		// No retaliation when the creator itself kills the summon, or when the killer is already
		// dead.
		if (killer != null && !killer.status.isDead && creator != killer)
		{
			string eventName = "log";
			Dictionary<string, object> dict = new Dictionary<string, object>();
			dict.Add("message", LocalizationManager.instance.GetLocalizedValue("hibiki_message"));
			dict.Add("_subject", killer.GetName());
			dict.Add("_object", GetName());
			dict.Add("_damage", damage.ToString());
			dict.Add("isPlayer", killer.brain.IsPlayer());
			dict.Add("_unitOfDamage", RussianHorror.GetPlural(damage, LocalizationManager.instance.GetLocalizedValue("points_label")));

			EventManager.TriggerEvent(eventName, dict);

			// No direct source is passed; the creator is given as the attacker, so the damage
			// counts as the creator's.
			killer.TakeDamage(null, creator, damage, Attack.DamageType.Other);
		}

		EventManager.StopListening("changed allegiance", ChangedAllegianceListener);
	}

	private void ChangedAllegianceListener(Dictionary<string, object> dict)
	{
		// Only allegiance changes of this summon's own creator matter; the dictionary must carry
		// int values under "actorIndex" and "newTeam".
		if (creatorIndex == (int) dict["actorIndex"])
		{
			team = (int) dict["newTeam"];

			if (team == 0)
				team = 3;
			else
				team = 4;

			actor.visibility.UpdateMinimapSymbolColor();
		}
	}

	public override int GetTeam()
	{
		return team;
	}

	public override void SaveToDictionary(Dictionary<string, object> dictionary)
	{
		base.SaveToDictionary(dictionary);

		dictionary.Add(BRAIN_KEY + CREATOR_KEY, creatorIndex);
		dictionary.Add(BRAIN_KEY + DAMAGE_KEY, damage);
		dictionary.Add(BRAIN_KEY + LIFETIME_KEY, lifetime);
		dictionary.Add(BRAIN_KEY + COUNT_KEY, count);
	}

	public override void LoadFromDictionary(Dictionary<string, object> dictionary)
	{
		base.LoadFromDictionary(dictionary);

		creatorIndex = (int) dictionary[BRAIN_KEY + CREATOR_KEY];
		damage = (int) dictionary[BRAIN_KEY + DAMAGE_KEY];
		lifetime = (int) dictionary[BRAIN_KEY + LIFETIME_KEY];
		count = (int) dictionary[BRAIN_KEY + COUNT_KEY];
	}

	public void TurnAction()
	{
		// Pre-increment: with lifetime 3, count goes 1, 2, 3 and the creature dies on the third
		// call; a lifetime of 0 or less dies on the first call.
		if (++count >= lifetime)
			SendMessage("Die");
	}
}
