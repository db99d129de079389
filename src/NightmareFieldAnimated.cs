/*
 * Builds a NightmareField from per-level damage dice and turns, with scaling only at the maximum
 * level; descriptions show turns, then the dice text.
 */
using UnityEngine;

public class NightmareFieldAnimated : AbilityAction
{
    private const string CLIP_NAME = "NightmareField";

    public Dice[] damage;
    public int[] turns;

    public override void Init(params object[] args)
    {
        action = new NightmareField(damage[ability.level], turns[ability.level], ability.level == Ability.MAX_LEVEL, FindActionDuration(CLIP_NAME));
    }

    public override string FillInTheBlanks(string description, int index)
    {
        return string.Format(description, turns[index], damage[index].AsString());
    }
}
