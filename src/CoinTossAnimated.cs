/*
 * Wraps a CoinToss action in a point-targeting flow. Init builds the action from the effect for
 * the ability's current level and hands it to the TargetingPart created in Awake.
 * CreateTargetingEvent opens the cursor on a visible hostile. OnTargetSelected accepts a tile only
 * if an actor stands on it, and writes that tile into the CoinToss. OnTargetConfirmed turns the
 * caster toward the target and blocks for the clip's duration.
 */
using System.Collections.Generic;
using UnityEngine;

public class CoinTossAnimated : AbilityAction, TargetingAction
{
    private const string CLIP_NAME = "CoinToss";

    public Dice[] effect;

    /// <summary>
    /// Reused buffer that VisibleHostiles fills on each targeting request, so no new list is
    /// allocated per request.
    /// </summary>
    private List<Actor> visibleHostiles;

    public CoinTossAnimated()
    {
    }

    protected override void Awake()
    {
        base.Awake();

        targetingPart = new TargetingPart(this, animationTrigger);
        visibleHostiles = new List<Actor>();
    }

    public override void Init(params object[] args)
    {
        // Scaling is switched on only at Ability.MAX_LEVEL. Because effect is indexed by
        // ability.level, it needs one entry per level from zero up to the maximum.
        action = new CoinToss(effect[ability.level], ability.level == Ability.MAX_LEVEL, FindActionDuration(CLIP_NAME));
        if (args != null)
        {
            // When arguments are supplied, the first one must be an int, which is forwarded to
            // SetAction.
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
        Vector3 vect = actor.transform.position;

        actor.VisibleHostiles(visibleHostiles);
        
        Vector3 starting;
        // The cursor starts on the first visible hostile; with none in sight it starts on the
        // caster's own tile.
        if (visibleHostiles.Count > 0)
        {
            starting = visibleHostiles[0].transform.position;
        }
        else
        {
            starting = vect;
        }

        Dictionary<string, object> args = new Dictionary<string, object>();
        args.Add("shooter", vect);
        args.Add("cursor", starting);
        args.Add("los", actor.fov);
        args.Add("level", actor.game.level);
        args.Add("mode", PointTargeting.Range.VISIBLE);

        return args;
    }

    public bool OnTargetSelected(Dictionary<string, object> args)
    {
        if (args != null)
        {
            object value;
            if (args.TryGetValue("trajectory", out value))
            {
                targetingPart.trajectory = (Vector2[])value;
                if (targetingPart.trajectory.Length > 0)
                {
                    Actor actor = action.actor;
                    Level level = actor.game.level;

                    // Only the first trajectory point counts. Requiring an actor there means
                    // CoinToss.OnPerform always finds a target at position.
                    Vector2 vect = targetingPart.trajectory[0];
                    if (level.ActorAt(vect) != null)
                    {
                        ((CoinToss)action).position = vect;
                        return true;
                    }
                }
            }
        }

        return false;
    }

    public void OnTargetConfirmed(List<IAction> actions, GameResult gameResult)
    {
        // The facing change is given the horizontal offset from the caster to the chosen tile.
        action.actor.OnFacingDirectionChanged(targetingPart.trajectory[0].x - action.actor.transform.position.x);
        gameResult.blockingTime = action.duration;
    }

    public override ActionResult Perform(List<IAction> actions, GameResult gameResult)
    {
        return targetingPart.Perform(actions, gameResult);
    }

    public override string FillInTheBlanks(string description, int index)
    {
        // Formats the description with the dice text for the given level index.
        return string.Format(description, effect[index].AsString());
    }
}
