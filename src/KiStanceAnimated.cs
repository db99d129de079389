/*
 * Holds four-level tables and builds KiStance for the current ability level.
 */
using UnityEngine;

public class KiStanceAnimated : AbilityAction
{
    private const string CLIP_NAME = "KannushiKiStance";

    /// <summary>
    /// Indexed by ability.level; level 2 gives 5 turns, armour 4 and spirit regeneration 2.
    /// </summary>
    public int[] durations = new int[] { 3, 4, 5, 5 };
    public int[] armourBonus = new int[] { 2, 3, 4, 5 };
    public float[] spiritRegenBonus = new float[] { 1, 1, 2, 3 };

    public override void Init(params object[] args)
    {
        action = new KiStance(spiritRegenBonus[ability.level], 
            armourBonus[ability.level], durations[ability.level], ability.level == Ability.MAX_LEVEL, FindActionDuration(CLIP_NAME));
    }

    public override string FillInTheBlanks(string description, int index)
    {
        // Placeholders: {0} regeneration, {1} turns, {2} armour.
        return string.Format(description, spiritRegenBonus[index], durations[index], armourBonus[index]);
    }
}
