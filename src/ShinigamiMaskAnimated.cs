/*
 * Creates a ShinigamiMask action with the turn count for the ability's current level, timed by the
 * DeathDoor clip.
 */
using UnityEngine;

public class ShinigamiMaskAnimated : AbilityAction
{
    private const string CLIP_NAME = "DeathDoor";

    public int[] turns;

    public ShinigamiMaskAnimated()
    {
    }

    public override void Init(params object[] args)
    {
        action = new ShinigamiMask(turns[ability.level], FindActionDuration(CLIP_NAME));
    }

    public override string FillInTheBlanks(string description, int index)
    {
        return string.Format(description, turns[index]);
    }
}
