/*
 * Turns SpinWeb into a directional ability whose range is spiderLineLength for the current level.
 * Every trajectory is cut at the first square that is neither traversable nor occupied.
 * IsValidTarget computes such a path toward a given target and caches it. The next
 * OnTargetSelected then uses that cached path instead of the event arguments, and clears it.
 * OnTargetConfirmed tolerates an empty path.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class SpinWebAnimated : AbilityAction, TargetingAction
{
    private const string CLIP_NAME = "SpinWeb";

    public GameObject spinningWeb;
    public int[] stuckFor;
    public int[] spiderLineLength;

    /// <summary>
    /// This holds the path cached by IsValidTarget; an empty array means nothing is cached.
    /// </summary>
    private Vector2[] trajectory;

    protected override void Awake()
    {
        base.Awake();
        targetingPart = new TargetingPart(this, animationTrigger);
        // It starts empty so the Length check in OnTargetSelected works before IsValidTarget has
        // ever run.
        trajectory = new Vector2[0];
    }

    public override void Init(params object[] args)
    {
        action = new SpinWeb(spinningWeb,
                            stuckFor[ability.level],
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
        return TargetingInfo(action.actor);
    }

    private Dictionary<string, object> TargetingInfo(Actor actor)
    {
        Vector3 position = actor.transform.position;
        Dictionary<string, object> targetingInfo = new Dictionary<string, object>();
        // Unlike the other abilities, the shooter position here is not truncated to whole tiles.
        targetingInfo.Add("shooter", new Vector2(position.x, position.y));
        targetingInfo.Add("dir", targetingPart.DirectionToClosestTarget(actor));
        // The line length grows with ability level via spiderLineLength.
        targetingInfo.Add("range", spiderLineLength[ability.level]);
        targetingInfo.Add("mode", Targeting.DIRECTION_AIM);
        targetingInfo.Add("level", actor.game.level);
        // Only this ability adds the "shooting" key to the targeting info.
        targetingInfo.Add("shooting", true);
        return targetingInfo;
    }

    public bool OnTargetSelected(Dictionary<string, object> args)
    {
        // A cached path takes priority and args are ignored. Resetting the cache afterwards means
        // it is used only once.
        if (trajectory.Length > 0)
        {
            targetingPart.trajectory = trajectory;
            ((SpinWeb)action).trajectory = trajectory;
            trajectory = new Vector2[0];
            return true;
        }
        object result = null;
        if (args != null && args.TryGetValue("trajectory", out result))
        {
            // A path chosen through targeting is cut the same way as a cached one.
            targetingPart.trajectory = CheckTrajectory((Vector2[])result, action.actor.game.level);
            ((SpinWeb)action).trajectory = targetingPart.trajectory;
            return true;
        }

        return false;
    }

    public void OnTargetConfirmed(List<IAction> actions, GameResult gameResult)
    {
        // CheckTrajectory returns an empty path when the first square is blocked, so facing is
        // changed only if a square exists.
        if (targetingPart.trajectory.Length > 0)
        {
            action.actor.OnFacingDirectionChanged(targetingPart.trajectory[0].x - action.actor.transform.position.x);
        }
        gameResult.blockingTime = action.duration;
    }

    public override ActionResult Perform(List<IAction> actions, GameResult gameResult)
    {
        return targetingPart.Perform(actions, gameResult);
    }

    public bool IsValidTarget(Actor actor, Actor target)
    {
        // The target's position is compared exactly against the path squares below.
        Vector2 position = new Vector2(target.transform.position.x, target.transform.position.y);
        DirectionTargeting directionTargeting = new DirectionTargeting();
        directionTargeting.Init(TargetingInfo(actor));
        // The computed path is stored in the cache whether or not the target lies on it.
        trajectory = CheckTrajectory(directionTargeting.GetTrajectoryForTarget(position), target.game.level);

        foreach (Vector2 position2 in trajectory) {
            if (position2 == position)
            {
                return true;
            }
        }
        return false;
    }

    private Vector2[] CheckTrajectory(Vector2[] trajectory, Level level)
    {
        if (trajectory.Length == 0)
        {
            return new Vector2[0];
        }
        List<Vector2> checkedTrajectory = new List<Vector2>();
        foreach (Vector2 position in trajectory)
        {
            // A square is kept if an actor stands there or the tile is traversable, and the first
            // failure stops the scan. For example, [open, open, wall, open] keeps the first two
            // squares.
            if (level.ActorAt(position) != null || level.mapLayer[(int)position.y, (int)position.x].traversable)
            {
                checkedTrajectory.Add(position);
            } else
            {
                break;
            }
        }
        return checkedTrajectory.ToArray();
    }

    public override string FillInTheBlanks(string description, int index)
    {
        // {0} is the line length and {1} is how long victims stay stuck.
        return string.Format(description, spiderLineLength[index], stuckFor[index]);
    }
}
