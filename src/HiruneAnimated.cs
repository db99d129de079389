/*
 * Creates a Hirune from per-level hp and turns, with scaling only at the maximum level;
 * descriptions get turns as {0} and hp as {1}.
 */
using UnityEngine;

public class HiruneAnimated : AbilityAction
{
    private const string CLIP_NAME = "Nap";

    public int[] hp;
    public int[] turns;

    public override void Init(params object[] args)
    {
        action = new Hirune(hp[ability.level], turns[ability.level], ability.level == Ability.MAX_LEVEL, FindActionDuration(CLIP_NAME));
    }

    public override string FillInTheBlanks(string description, int index)
    {
        return string.Format(description, turns[index], hp[index]);
    }
}
