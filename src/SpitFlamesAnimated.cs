/*
 * Component side of the flame breath. Init builds a SpitFlames action from the per-level arrays.
 * Direction targeting is configured from the caster's tile and the ability's line length. Two
 * paths can supply the chosen trajectory: the targeting UI, or a prior IsValidTarget check. Both
 * copy it into the TargetingPart and the SpitFlames action. Blocking time covers the clip plus the
 * full spread of delayed fire clouds.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpitFlamesAnimated : AbilityAction, TargetingAction
{
    private const string CLIP_NAME = "SpitFlames";

    public GameObject fireBreath;
    public GameObject fireCloud;
    /// <summary>
    /// Seconds between successive fire clouds along the line, passed through to SpitFlames.
    /// </summary>
    public float fireDelay = 0.05f;
    public int[] fireLineLength;
    public Dice[] fireDamage;
    public int[] fireDuration;

    /// <summary>
    /// Trajectory cached by IsValidTarget; OnTargetSelected takes it ahead of any supplied
    /// arguments.
    /// </summary>
    private Vector2[] trajectory;

    public SpitFlamesAnimated()
    {
    }

    protected override void Awake()
    {
        base.Awake();

        targetingPart = new TargetingPart(this, animationTrigger);
        trajectory = new Vector2[0];
    }

    public override void Init(params object[] args)
    {
        // Scaling applies only at Ability.MAX_LEVEL. Each per-level array is indexed by
        // ability.level.
        action = new SpitFlames(this, fireBreath, fireCloud, fireDamage[ability.level], fireDuration[ability.level], fireDelay,
                                ability.level == Ability.MAX_LEVEL, FindActionDuration(CLIP_NAME));
        if (args != null)
        {
            targetingPart.SetAction(action, (int)args[0]);
        }
        else
        {
            targetingPart.SetAction(action);
        }
    }

    private Dictionary<string, object> TargetingInfo(Actor actor)
    {
        Vector3 vect = actor.transform.position;
        // The shooter position is truncated to whole tile coordinates before being passed to
        // direction targeting.
        int x = (int)vect.x;
        int y = (int)vect.y;

        Dictionary<string, object> args = new Dictionary<string, object>();
        args.Add("shooter", new Vector2(x, y));
        args.Add("dir", targetingPart.DirectionToClosestTarget(actor));
        args.Add("range", fireLineLength[ability.level]);
        args.Add("mode", DirectionTargeting.Boundary.MAP);
        args.Add("level", actor.game.level);
        args.Add("shooting", true);

        return args;
    }

    public Dictionary<string, object> CreateTargetingEvent(List<IAction> actions, GameResult gameResult)
    {
        return TargetingInfo(action.actor);
    }

    public bool OnTargetSelected(Dictionary<string, object> args)
    {
        // A trajectory cached by IsValidTarget wins. It is then cleared, so it serves a single
        // selection only.
        if (trajectory.Length > 0)
        {
            targetingPart.trajectory = trajectory;
            ((SpitFlames)action).trajectory = targetingPart.trajectory;
            trajectory = new Vector2[0];
            return true;
        }

        if (args != null)
        {
            object value;
            if (args.TryGetValue("trajectory", out value))
            {
                targetingPart.trajectory = (Vector2[])value;
                ((SpitFlames)action).trajectory = targetingPart.trajectory;
                return true;
            }
        }

        return false;
    }

    public void OnTargetConfirmed(List<IAction> actions, GameResult gameResult)
    {
        action.actor.OnFacingDirectionChanged(targetingPart.trajectory[0].x - action.actor.transform.position.x);
        // For example, a 0.5 second clip, a 0.05 delay and 4 points give 0.5 + 0.2 = 0.7 seconds,
        // ending as the last cloud appears.
        gameResult.blockingTime = action.duration + fireDelay * targetingPart.trajectory.Length;
    }

    public override ActionResult Perform(List<IAction> actions, GameResult gameResult)
    {
        return targetingPart.Perform(actions, gameResult);
    }

    /// <summary>
    /// Computes the line toward the target, cuts it at the first blocked tile and caches it.
    /// Returns true only if the target's tile remains on the cut line.
    /// </summary>
    public bool IsValidTarget(Actor actor, Actor target)
    {
        Vector2 targetPosition = new Vector2(target.transform.position.x, target.transform.position.y);

        DirectionTargeting dirTargeting = new DirectionTargeting();
        dirTargeting.Init(TargetingInfo(actor));

        this.trajectory = CheckTrajectory(dirTargeting.GetTrajectoryForTarget(targetPosition), target.game.level);

        foreach (Vector2 pos in this.trajectory)
        {
            if (pos == targetPosition)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Keeps points up to, but not including, the first non-traversable tile. mapLayer is indexed
    /// by row y and then column x.
    /// </summary>
    private Vector2[] CheckTrajectory(Vector2[] trajectory, Level level)
    {
        if (trajectory.Length == 0)
        {
            return new Vector2[0];
        }

        List<Vector2> output = new List<Vector2>();
        foreach (Vector2 point in trajectory)
        {
            if (level.mapLayer[(int)point.y, (int)point.x].traversable)
            {
                output.Add(point);
            }
            else
            {
                break;
            }
        }

        return output.ToArray();
    }

    public override string FillInTheBlanks(string description, int index)
    {
        return string.Format(description, fireLineLength[index], fireDuration[index], fireDamage[index].AsString());
    }
}
