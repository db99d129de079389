/*
 * Turns the actor into a freezing cloud for a number of turns. Apply changes its visibility,
 * attaches the cloud decor, blocks melee and, for the player, enters moving-around mode whose
 * cancel event ends the effect. Each turn every actor in view closer than 2 units takes rolled
 * damage and may get a Freezing effect. Moving carries the cloud decor along and, if pathInSnow is
 * set, leaves a snow patch on the tile left behind. OnDefend cuts every incoming attack's base
 * damage to 1. UnApply undoes the visibility, decor, melee and mode changes.
 */
using System.Collections.Generic;
using UnityEngine;

public class Vaporized : StatusEffect
{
	public GameObject freezingCloud;					// The prefab used for initial freezing cloud decor
	public GameObject freezingEffect;					// The prefab applied to actors who stay in the freezing cloud
	public GameObject snowpatch;						// The prefab created by trail effect
	
	private Decor freezingCloudInstance;
	private int snowpatchIndex;
	
	// Stuff from the traits we love.
	private Dice damage;
	private float freezingChance;
	private int freezingDamage;
	private int freezingSlowdown;
	private int freezingDuration;
	private bool pathInSnow;
	
	public void Init(Dice damage, float freezingChance, int freezingDamage, int freezingSlowdown, int freezingDuration, bool pathInSnow, int turns)
	{
		Init(null, turns);
		
		this.damage = damage;
		this.freezingChance = freezingChance;
		this.freezingDamage = freezingDamage;
		this.freezingSlowdown = freezingSlowdown;
		this.freezingDuration = freezingDuration;
		this.pathInSnow = pathInSnow;
	}
	
	public override void Apply(bool restored)
	{
		base.Apply(restored);
		
		// Only the middle flag changes here; it is set back to true in UnApply.
		actor.visibility.SetVisibility(actor.visibility.visible, false, actor.visibility.unitGraphicsVisible);
		freezingCloudInstance = actor.AddDecor(freezingCloud);
		actor.status.canMelee = false;
		
		if(actor.brain.IsPlayer())
		{
			EventManager.TriggerEventNoArgs("moving around mode");
			// Cancelling moving-around mode ends this effect through CancelledListener.
			EventManager.StartListeningNoArgs("moving around mode cancelled", CancelledListener);
		}
		else
			actor.game.level.DirtyVisibility();
		
		// Cached so LaySnow can check a tile for an existing snow patch.
		snowpatchIndex = EffectIndex.GetIndex(snowpatch);
	}
	
	public override void PositionChanged(Vector3 previousPosition)
	{
		// Snow goes on the previous position, before the decor moves to the new one.
		LaySnow(previousPosition);
		
		actor.game.level.MoveDecor(freezingCloudInstance, previousPosition, transform.position);
		actor.game.level.DirtyVisibility();
	}
	
	public void OnDefend(Attack attack)
	{
		attack.baseDamage = 1;
	}
	
	public override void UnApply(bool restored)
	{
		base.UnApply(restored);
		
		actor.visibility.SetVisibility(actor.visibility.visible, true, actor.visibility.unitGraphicsVisible);
		actor.game.level.RemoveDecor(freezingCloudInstance, actor.transform.position);
		// The actor's decor reference is cleared before the cloud object is destroyed.
		actor.decor = null;
		Destroy(freezingCloudInstance.gameObject);
		actor.status.canMelee = true;
		
		if(actor.brain.IsPlayer())
		{
			EventManager.StopListeningNoArgs("moving around mode cancelled", CancelledListener);
			EventManager.TriggerEventNoArgs("cancel moving around mode");
		}
	}
	
	public override void ProcessTurn()
	{	
		// The test is strictly less than 2, so diagonal neighbours (about 1.41) are hit but a
		// target exactly 2 units away is not.
		foreach(Actor other in actor.ActorsInFov())
			if(Vector3.Distance(actor.transform.position, other.transform.position) < 2)
			{	
				// Create an attack with the correct damage to apply, attribute it to no one
				Attack attack = new Attack(damage.Roll(), Attack.MAX_TO_HIT, Attack.DamageType.Other);
			
				// The attacker is null, so the damage belongs to no actor.
				attack.Perform(null, actor, other);
			
				// Calculate chance of freezing and apply freezing
				if(Random.value < freezingChance)
				{
					Freezing freezing = (Freezing) StatusEffectIndex.MakeStatusEffect(freezingEffect);
					freezing.Init(actor, freezingDamage, freezingSlowdown, freezingDuration);
					other.GetComponent<ActiveEffects>().AddStatusEffect(freezing);
				}
			}
	}
	
	private void LaySnow(Vector3 position)
	{
		if(pathInSnow)
		{
			Level level = actor.game.level;
			EffectPile effectPile = level.EffectsAt(position);
			
			// A tile already holding a snow patch gets no second one.
			if(effectPile == null || !effectPile.Contains(snowpatchIndex))
			{
				Snowpatch snowpatchInstance = (Snowpatch) EffectIndex.MakeEffect(snowpatch, position);
				// Each patch rolls its own damage from the same dice.
				snowpatchInstance.Init(actor, damage.Roll(), 10, freezingChance, freezingDamage, freezingSlowdown, freezingDuration, level);
				
				level.AddEffect(snowpatchInstance);
			}
		}
	}

	public override void SaveToDictionary(Dictionary<string, object> dictionary)
	{
		base.SaveToDictionary(dictionary);
		// The Dice object itself is stored, and LoadFromDictionary casts it back.
		dictionary.Add("damage", damage);
		dictionary.Add("freezingChance", freezingChance);
		dictionary.Add("freezingDamage", freezingDamage);
		dictionary.Add("freezingSlowdown", freezingSlowdown);
		dictionary.Add("freezingDuration", freezingDuration);
		dictionary.Add("pathInSnow", pathInSnow);
	}
	
	public override void LoadFromDictionary(Dictionary<string, object> dictionary)
	{
		base.LoadFromDictionary(dictionary);
		damage = (Dice) dictionary["damage"];
		freezingChance = (float) dictionary["freezingChance"];
		freezingDamage = (int) dictionary["freezingDamage"];
		freezingSlowdown = (int) dictionary["freezingSlowdown"];
		freezingDuration = (int) dictionary["freezingDuration"];
		pathInSnow = (bool) dictionary["pathInSnow"];
	}
}
