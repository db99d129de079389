/*
 * Builds a Vaporize action from per-level arrays and fills in ability descriptions from them.
 */
using UnityEngine;

public class VaporizeAnimated : AbilityAction {
        
    const string CLIP_NAME = "FreezingMist";

	public Dice[] damage;

	public int[] turns;

	public float[] freezingChance;
	public int[] freezingDamage;
	public int[] freezingSlowdown;
	public int[] freezingDuration;

	public bool[] snowpath;

    public override void Init(params object[] args) {

        // Every array needs an entry at ability.level. The duration is looked up by the
        // FreezingMist clip name, and scaling applies only at Ability.MAX_LEVEL.
        action = new Vaporize(damage[ability.level], turns[ability.level],
            freezingChance[ability.level], freezingDamage[ability.level],
            freezingSlowdown[ability.level], freezingDuration[ability.level], 
			snowpath[ability.level], ability.level == Ability.MAX_LEVEL, FindActionDuration(CLIP_NAME));
    }

    public override string FillInTheBlanks(string description, int index) {
    	// Only the damage dice text and the freeze chance as a percent go into the description, so
    	// a chance of 0.15 shows as 15.
    	return System.String.Format (description, damage [index].AsString (), freezingChance [index]*100);
    }
}
