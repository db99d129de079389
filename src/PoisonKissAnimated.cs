/*
 * Turns PoisonKiss into a one-square directional ability. Unlike Hamstring, it rejects a selected
 * square with no actor on it. EnchantedThread also reads this component's `damage` and `count`
 * arrays, so editing them changes enchanted webs too.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[System.Serializable]
public class PoisonKissAnimated : AbilityAction, TargetingAction
{
    private const string CLIP_NAME = "PoisonKiss";

    /// <summary>
    /// These arrays are indexed by ability level and also read directly by EnchantedThread.
    /// </summary>
    public Dice[] damage;
    public int[] count;

    protected override void Awake()
    {
        base.Awake();
        targetingPart = new TargetingPart(this, animationTrigger);
    }

    public override void Init(params object[] args)
    {
        // Scaling is enabled only at Ability.MAX_LEVEL.
        action = new PoisonKiss(damage[ability.level],
                                count[ability.level],
                                ability.level == Ability.MAX_LEVEL,
                                FindActionDuration(CLIP_NAME));
        if (args != null)
        {
            targetingPart.SetAction(action, (int)args[0]);
        } else
        {
            targetingPart.SetAction(action);
        }
    }

    public Dictionary<string, object> CreateTargetingEvent(List<IAction> actions, GameResult gameResult)
    {
        Actor actor = action.actor;
        Vector3 position = actor.transform.position;
        int x = (int)position.x;
        int y = (int)position.y;

        Dictionary<string, object> targetingEvent = new Dictionary<string, object>();
        targetingEvent.Add("shooter", new Vector2(x, y));
        targetingEvent.Add("dir", targetingPart.DirectionToClosestTarget(actor));
        targetingEvent.Add("range", 1);
        targetingEvent.Add("mode", Targeting.DIRECTION_AIM);
        targetingEvent.Add("level", actor.game.level);

        return targetingEvent;
    }

    public bool OnTargetSelected(Dictionary<string, object> args)
    {
        object result = null;
        if (args != null && args.TryGetValue("trajectory", out result))
        {
            targetingPart.trajectory = (Vector2[])result;
            Vector2 targetPosition = targetingPart.trajectory[0];
            // An empty square returns false, leaving placement unchanged.
            if (action.actor.game.level.ActorAt(targetPosition) != null)
            {
                ((PoisonKiss)action).placement = targetPosition;
                return true;
            }
        }

        return false;
    }

    public void OnTargetConfirmed(List<IAction> actions, GameResult gameResult)
    {
        // The facing follows the sign of the x offset to the target.
        action.actor.OnFacingDirectionChanged(targetingPart.trajectory[0].x - action.actor.transform.position.x);
        gameResult.blockingTime = action.duration;
    }

    public override ActionResult Perform(List<IAction> actions, GameResult gameResult)
    {
        return targetingPart.Perform(actions, gameResult);
    }

    public override string FillInTheBlanks(string description, int index)
    {
        // {0} is the poison duration and {1} is the per-turn damage text.
        return string.Format(description, count[index], damage[index].AsString());
    }
}
