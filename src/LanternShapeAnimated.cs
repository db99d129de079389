/*
 * Builds a LanternShape from per-level arrays, timed to the Lanternize clip.
 */
using UnityEngine;

public class LanternShapeAnimated : AbilityAction
{
    private const string CLIP_NAME = "Lanternize";

    public int[] hpRestoreTime;
    public int[] caloriesPerTurn;

    public override void Init(params object[] args)
    {
        action = new LanternShape(hpRestoreTime[ability.level], caloriesPerTurn[ability.level], FindActionDuration(CLIP_NAME));
    }

    public override string FillInTheBlanks(string description, int index)
    {
        // Only restore times above 1 are formatted in; at 1 or less the description is returned
        // unformatted.
        if (hpRestoreTime[index] > 1)
            return string.Format(description, hpRestoreTime[index]);
        else
            return description;
    }   
}
