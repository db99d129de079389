/*
 * Builds a Scream whose damage amount is the ability level plus one, so level 0 gives 1. Turns
 * come from the per-level array, and descriptions show turns only.
 */
using UnityEngine;

public class ScreamAnimated : AbilityAction
{
    private const string CLIP_NAME = "Scream";

    public int[] damageAmount;
    public int[] turns;

    public override void Init(params object[] args)
    {
        action = new Scream(ability.level + 1, turns[ability.level], ability.level == Ability.MAX_LEVEL, FindActionDuration(CLIP_NAME));
    }

    public override string FillInTheBlanks(string description, int index)
    {
        return string.Format(description, turns[index]);
    }
}
