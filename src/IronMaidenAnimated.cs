/*
 * Builds an IronMaiden action from the per-level arrays at the ability's current level.
 * Descriptions show damagePart as a percentage, so 0.25 is displayed as 25.
 */
using UnityEngine;

public class IronMaidenAnimated : AbilityAction
{
    private const string CLIP_NAME = "IronMaiden";

    public float[] damagePart;
    public int[] turns;

    public IronMaidenAnimated()
    {
    }

    public override void Init(params object[] args)
    {
        action = new IronMaiden(damagePart[ability.level], turns[ability.level], FindActionDuration(CLIP_NAME));
    }

    public override string FillInTheBlanks(string description, int index)
    {
        return string.Format(description, damagePart[index] * 100f, turns[index]);
    }
}
