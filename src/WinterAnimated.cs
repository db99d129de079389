/*
 * Builds the Winter action from per-level arrays and, before it may run, checks that the actor
 * sees at least one tile fit for snow. OnCanPerform stores the tiles it finds into the action's
 * openSpace, so Init must run first for the action to receive them.
 */
using System.Collections.Generic;
using UnityEngine;

public class WinterAnimated : AbilityAction {

	const string CLIP_NAME = "Winter";

	public int[] damage;
	public int[] quantity;
    public int[] lifetimes;

    public float[] freezingChance;
    public int[] freezingDamage;
    public int[] freezingSlowdown;
    public int[] freezingDuration;

    public override void Init(params object[] args) {

		action = new Winter (damage[ability.level], quantity[ability.level],
			lifetimes[ability.level], freezingChance [ability.level],
			freezingDamage[ability.level], freezingSlowdown[ability.level],
			freezingDuration[ability.level], ability.level == Ability.MAX_LEVEL,
			FindActionDuration (CLIP_NAME));
	}

	protected override bool OnCanPerform(bool isPlayer, Actor actor) {
        
        Level lvl = actor.game.level;

        // A door tile counts only when it is open, whatever else is on it. Any other tile must
        // have no snow patch and no stairs.
        List<Vector3> openSpace = actor.fov.FindVisibleSpace(lvl, delegate (Vec2d location) {
            
            Door door = null;

            if (lvl.doorsByTile.TryGetValue(location, out door)) {
				return door.isOpened;
            }

            EffectPile effectPile = lvl.EffectsAt(location);
            if (effectPile != null && effectPile.Contains(EffectIndex.SNOWPATCH)) {
                    return false;
            }

            return !lvl.stairsByTile.ContainsKey(location);
        });
        
        if (openSpace.Count == 0) {
            

			// Only the player gets the no_space log line; a monster is refused silently.
			if (isPlayer) {
				EventManager.TriggerEvent ("log", new Dictionary<string, object>() { 
					{ "message", LocalizationManager.instance.GetLocalizedValue("no_space") }
				});
			}

            return false;
        }

        if (action != null) {
            ((Winter) action).openSpace = openSpace;
        }

        return true;
    }

    public override string FillInTheBlanks(string description, int index) {

		// The arguments go in the order quantity, damage, freeze chance as a percent, lifetime,
		// and the description text must follow that order.
		return System.String.Format (description,
			quantity [index], damage [index], freezingChance[index]*100, lifetimes [index]);
	}
}
