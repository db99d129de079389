/*
 * Makes an actor flee along a single axis. One Init flees opposite the way the actor faces; the
 * other flees away from a given actor, remembering its position and a one-off damage amount. Apply
 * puts a Fleeing state into the last IBrain component and, if damage is positive, deals it once
 * and raises a "log" event. UnApply sends non-players into a Searching state around the remembered
 * position and hands the player a null state. Only the direction and that position are saved;
 * horror and damage are not.
 */
using System.Collections.Generic;
using UnityEngine;

public class Terrified : StatusEffect
{
	private Vector3 fleeingDirection;
	private Vector3 theHorrorPosition;
	
	private Fleeing fleeing;
	private Actor horror;
	private int damage;
	
	public override void Init(Actor terrified, int duration)
	{
		// The creator passed on is null, not the terrified actor; damage stays 0, so Apply deals
		// no damage.
		base.Init (null, duration);
		
		if(terrified.facingRight)
			fleeingDirection = new Vector3(-1,0,0);
		else
			fleeingDirection = new Vector3(1,0,0);
	}
	
	public void Init(Actor theHorror, int damage, Actor terrified, int duration)
	{
		base.Init (null, duration);
		theHorrorPosition = theHorror.transform.position;
		
		Vector3 diff = terrified.transform.position - theHorrorPosition;
		
		// Each axis is reduced to -1, 0 or 1. Example: terrified at (5,3), horror at (2,3) gives
		// diff (3,0), then (1,0), so the actor flees right.
		if(diff.x != 0)
			diff.x = diff.x / Mathf.Abs(diff.x);
		
		if(diff.y != 0)
			diff.y = diff.y / Mathf.Abs(diff.y);
		
		// make sure that fleeing position is is a straight line and choose one horizontal of vertical direction.
		if(diff.x != 0 && diff.y != 0)
			if(Random.value <= 0.5f)
				diff.x = 0;
			else
				diff.y = 0;
		
		// If both positions are equal, the direction stays the zero vector.
		fleeingDirection = diff;
		
		this.horror = theHorror;
		this.damage = damage;
	}
	
	public override void Apply(bool restored)
	{
		base.Apply(restored);
		
		fleeing = new Fleeing(fleeingDirection);
		IBrain[] brains = actor.GetComponents<IBrain>();
		// Only the last IBrain found on the actor receives the state.
		brains[brains.Length - 1].SetFsmState(fleeing, "fleeing");
		
		if(damage > 0)
		{
			actor.TakeDamage(null, horror, damage, Attack.DamageType.Other);
			
			string key = "log";
			Dictionary<string, object> dictionary = new Dictionary<string, object> ();
			dictionary.Add ("message", LocalizationManager.instance.GetLocalizedValue ("damage_each_turn"));
			dictionary.Add ("_subject", actor.GetName());
			dictionary.Add ("_damage", damage.ToString());
			dictionary.Add ("_what", LocalizationManager.instance.GetLocalizedValue ("from_terror_label"));
			dictionary.Add ("isPlayer", actor.brain.IsPlayer());
			dictionary.Add ("_unitOfDamage", RussianHorror.GetPlural(damage, LocalizationManager.instance.GetLocalizedValue ("points_label")));
			
			EventManager.TriggerEvent(key, dictionary);
		}
	}
	
	public override void UnApply(bool restored)
	{
		base.UnApply(restored);
		IStateHandler handler = null;
		string key = null;
		// For the player, handler and key stay null and are passed on as they are.
		if(!actor.brain.IsPlayer())
		{
			Searching searching = new Searching();
			searching.Init(actor, theHorrorPosition);
			handler = searching;
			key = "searching";
		}
		IBrain[] brains = actor.GetComponents<IBrain>();
		brains[brains.Length - 1].SetFsmState(handler, key);
	}
	
	public override Dictionary<string, object> GetLog()
	{
		Dictionary<string, object> log = base.GetLog();
		log.Add("case_subject", 2);
		return log;
	}
	
	public override void SaveToDictionary(Dictionary<string, object> dictionary)
	{
		base.SaveToDictionary(dictionary);
		dictionary.Add("fleeing x", fleeingDirection.x);
		dictionary.Add("fleeing y", fleeingDirection.y);
		dictionary.Add("horror x", theHorrorPosition.x);
		dictionary.Add("horror y", theHorrorPosition.y);
	}
	
	public override void LoadFromDictionary(Dictionary<string, object> dictionary)
	{
		base.LoadFromDictionary(dictionary);
		// The casts need floats, which holds for values written by SaveToDictionary from Vector3
		// components.
		fleeingDirection = new Vector3((float) dictionary["fleeing x"], (float) dictionary["fleeing y"], 0);
		theHorrorPosition = new Vector3((float) dictionary["horror x"], (float) dictionary["horror y"], 0);
	}
}
