/*
 * Component side of the teleport. Init can receive a target index and a preselected cursor
 * position. A tile is accepted when it differs from the caster's own tile and the caster can
 * occupy it. It must also be empty, unless the ability is level 2 or higher, in which case
 * Translocate swaps with the occupant.
 */
using System.Collections.Generic;
using UnityEngine;

public class TranslocateAnimated : AbilityAction, TargetingAction
{
    private const string CLIP_NAME = "Teleport";

    private Vector3 preselectedPosition;

    public TranslocateAnimated()
    {
    }

    protected override void Awake()
    {
        base.Awake();

        targetingPart = new TargetingPart(this, animationTrigger);
    }

    public override void Init(params object[] args)
    {
        action = new Translocate(FindActionDuration(CLIP_NAME));
        if (args != null)
        {
            targetingPart.SetAction(action, (int)args[0]);
            // The second argument must be a Vector3; it is used as the cursor's starting point.
            preselectedPosition = (Vector3)args[1];
        }
        else
        {
            targetingPart.SetAction(action);
            preselectedPosition = Vector3.zero;
        }
    }

    public Dictionary<string, object> CreateTargetingEvent(List<IAction> actions, GameResult gameResult)
    {
        Actor actor = action.actor;
        Vector3 vect = actor.transform.position;

        // Vector3.zero stands for "no preselection", and the cursor then starts on the caster.
        if (preselectedPosition == Vector3.zero)
        {
            preselectedPosition = vect;
        }

        Dictionary<string, object> args = new Dictionary<string, object>();
        args.Add("shooter", vect);
        args.Add("cursor", preselectedPosition);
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

                    Vector2 vect = targetingPart.trajectory[0];
                    if (vect.x != actor.transform.position.x || vect.y != actor.transform.position.y)
                    {
                        if (actor.CanOccupy(vect))
                        {
                            // At ability level 2 or higher an occupied tile is allowed, which
                            // Translocate handles as a swap.
                            if (level.ActorAt(vect) == null || ability.level >= 2)
                            {
                                ((Translocate)action).position = vect;
                                return true;
                            }
                        }
                    }
                }
            }
        }

        return false;
    }

    public void OnTargetConfirmed(List<IAction> actions, GameResult gameResult)
    {
        action.actor.OnFacingDirectionChanged(targetingPart.trajectory[0].x - action.actor.transform.position.x);
        // Blocks for the clip's duration plus a fixed extra 0.25 seconds.
        gameResult.blockingTime = action.duration + 0.25f;
    }

    public override ActionResult Perform(List<IAction> actions, GameResult gameResult)
    {
        return targetingPart.Perform(actions, gameResult);
    }
}
