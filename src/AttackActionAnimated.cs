/*
 * Plays the Attack trigger around an AttackAction timed to that clip; args[0] must be an int
 * defender index.
 */
using UnityEngine;

public class AttackActionAnimated : AnimatedAction
{
    private const string TRIGGER = "Attack";

    public override void Init(params object[] args)
    {
        animationTrigger = TRIGGER;
        action = new AttackAction((int)args[0]);
        action.duration = FindActionDuration(TRIGGER);
    }
}
