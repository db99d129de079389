/*
 * Turns Hamstring into a one-square directional ability. Per-level arrays feed Init, and targeting
 * defaults toward the closest target. Any chosen square is accepted, even an empty one, in which
 * case Hamstring does nothing. Confirmation turns the actor and blocks for the clip's duration.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class HamstringAnimated : AbilityAction, TargetingAction
{
    private const string CLIP_NAME = "SliceAtLegs";

    /// <summary>
    /// These three arrays are parallel: each is indexed by ability level in Init and by `index` in
    /// FillInTheBlanks.
    /// </summary>
    public Dice[] damage;
    public int[] count;
    public float[] chance;

    protected override void Awake()
    {
        base.Awake();
        targetingPart = new TargetingPart(this, animationTrigger);
    }

    public override void Init(params object[] args)
    {
        // Scaling is switched on only at Ability.MAX_LEVEL.
        action = new Hamstring(damage[ability.level],
                                count[ability.level],
                                chance[ability.level],
                                ability.level == Ability.MAX_LEVEL,
                                FindActionDuration(CLIP_NAME));
        if (args != null)
        {
            // When present, args[0] must be a boxed int.
            targetingPart.SetAction(action, (int)args[0]);
        }
        else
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
        // The aim starts toward the closest target; range 1 means the adjacent square.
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
            // placement is taken from the first square without checking for an actor there.
            targetingPart.trajectory = (Vector2[])result;
            ((Hamstring)action).placement = targetingPart.trajectory[0];
            return true;
        }
        return false;
    }

    public void OnTargetConfirmed(List<IAction> actions, GameResult gameResult)
    {
        // The facing follows the sign of the x offset to the struck square.
        action.actor.OnFacingDirectionChanged(targetingPart.trajectory[0].x - action.actor.transform.position.x);
        gameResult.blockingTime = action.duration;
    }

    public override ActionResult Perform(List<IAction> actions, GameResult gameResult)
    {
        return targetingPart.Perform(actions, gameResult);
    }

    public override string FillInTheBlanks(string description, int index)
    {
        // chance is shown as a percentage, so 0.25 prints as 25; the order is damage, percent,
        // turns.
        return string.Format(description, damage[index].AsString(), chance[index] * 100, count[index]);
    }
}
