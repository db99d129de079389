/*
 * Creates a Torment action from the per-level hp loss per turn, hp loss per movement and turn
 * count, timed by the Intimidate clip.
 */
using UnityEngine;

public class TormentAnimated : AbilityAction
{
    private const string CLIP_NAME = "Intimidate";

    public int[] hpLossOnTurn;
    public int[] hpLossOnMovement;
    public int[] turns;

    public TormentAnimated()
    {
    }

    public override void Init(params object[] args)
    {
        // Scaling is on only at Ability.MAX_LEVEL.
        action = new Torment(hpLossOnTurn[ability.level], hpLossOnMovement[ability.level], turns[ability.level], ability.level == Ability.MAX_LEVEL, FindActionDuration(CLIP_NAME));
    }

    public override string FillInTheBlanks(string description, int index)
    {
        return string.Format(description, hpLossOnTurn[index], hpLossOnMovement[index], turns[index]);
    }
}
