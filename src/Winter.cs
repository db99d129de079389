/*
 * Spreads snow patches over the free tiles given in openSpace, which WinterAnimated's OnCanPerform
 * fills before the action runs. Up to quantity distinct positions are taken in list order. Each
 * one loses its ground effects and gets a Snowpatch carrying the damage, lifetime and freezing
 * settings.
 */
using System.Collections.Generic;
using UnityEngine;

public class Winter : GarravexAction {

    public List<Vector3> openSpace;

	int damage;
	int quantity;
	int lifetime;

	float freezingChance;
	int freezingDamage;
	int freezingSlowdown;
	int freezingDuration;

	bool scales;

	public Winter(int damage, int quantity, int lifetime, float freezingChance,
        int freezingDamage, int freezingSlowdown, int freezingDuration, bool scales, float duration) {
        this.damage = damage;
		this.quantity = quantity;
		this.lifetime = lifetime;
		this.duration = duration;

		this.freezingChance = freezingChance;
		this.freezingDamage = freezingDamage;
		this.freezingSlowdown = freezingSlowdown;
		this.freezingDuration = freezingDuration;
		this.scales = scales;
	}

	public override ActionResult OnPerform() { 

		if (scales) {
            int plus = actor.characterProgression.AbilityScalingNumber();
            
            damage += plus;
            freezingDuration += plus;
        } 

		Level lvl = actor.game.level;

		List<Vector3> used = new List<Vector3> ();
		EffectPile pile = null;

		// With 5 open tiles and a quantity of 3, three patches are placed; with 2 tiles and a
		// quantity of 3, only two are.
		int turnEffects = Mathf.Min (openSpace.Count, quantity); 
		int k = 0;
		for (int i = 0; i < turnEffects; i++) {     
			Vector3 pos = openSpace [k]; 
			// Positions already used are skipped by moving k forward, so a duplicate entry does
			// not get a second patch. If the scan runs past the end, the check below stops the
			// loop before a used tile is reused.
			while (used.Contains (pos) && ++k < openSpace.Count) {
				pos = openSpace [k];
			}                            
			k++;                                    
			if (k > openSpace.Count) break;
			used.Add (pos);

			pile = lvl.EffectsAt (pos);
			if (pile != null) {
				// Existing ground effects are removed so the snow patch takes their place.
				pile.RemoveEffectType (EffectType.GROUND);
			}

			Snowpatch snowpatch = (Snowpatch)EffectIndex.MakeEffect (EffectIndex.SNOWPATCH, pos);
			snowpatch.Init (this.actor, damage, lifetime, freezingChance, freezingDamage, freezingSlowdown, freezingDuration, lvl);
			lvl.AddEffect (snowpatch);
			// Stops once the list is exhausted, even if fewer than turnEffects patches were
			// placed.
			if (k >= openSpace.Count) break;
		}

		return Succeed ();
	}
}
