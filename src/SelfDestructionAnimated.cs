/*
 * Targeted wrapper for SelfDestruction, using a TargetingPart created in Awake. Init builds the
 * action for the current level and registers it. CreateTargetingEvent offers vector aiming from
 * the actor's position, limited to the level's damage radius. OnTargetSelected hands the chosen
 * trajectory to both the part and the action. OnTargetConfirmed blocks for the action's duration,
 * and Perform defers to the part.
 */
using System.Collections.Generic;
using UnityEngine;

public class SelfDestructionAnimated : AbilityAction, TargetingAction
{
    private const string CLIP_NAME = "SelfDestruct";

    public GameObject fireCloud;
    public Dice[] damageToOthers;
    public int[] damageToSelf;
    public int[] damageRadius;
    public float fireCloudLifeSpan;

    protected override void Awake()
    {
        base.Awake();
        targetingPart = new TargetingPart(this, animationTrigger);
    }

    public override void Init(params object[] args)
    {
        // Scaling is switched on only at the maximum level.
        action = new SelfDestruction(fireCloud, fireCloudLifeSpan, 
            damageToOthers[ability.level], damageToSelf[ability.level], 
            ability.level == Ability.MAX_LEVEL, FindActionDuration(CLIP_NAME));
        // A non-null args is read as an int in args[0], so callers must put an int first.
        if (args != null)
            targetingPart.SetAction(action, (int)args[0]);
        else
            targetingPart.SetAction(action);
    }

    public Dictionary<string, object> CreateTargetingEvent(List<IAction> actions, GameResult gameResult)
    {
        Actor actor = action.actor;
        Level level = actor.game.level;
        Vector3 actorPosition = actor.transform.position;
        return new Dictionary<string, object> {
            { "shooter", new Vector2(actorPosition.x, actorPosition.y) },
            { "los", action.actor.fov },
            { "range", damageRadius[ability.level] },
            { "mode", TargetingEvent.Mode.VECTOR },
            { "level", level },
            { "reflective", false }
        };
    }

    public bool OnTargetSelected(Dictionary<string, object> args)
    {
        object o = null;
        // Returns false when no trajectory arrives, leaving any earlier trajectory in place.
        if (args != null && args.TryGetValue("trajectory", out o))
        {
            targetingPart.trajectory = (Vector2[])o;
            ((SelfDestruction)action).trajectory = targetingPart.trajectory;
            return true;
        }
        return false;
    }

    public void OnTargetConfirmed(List<IAction> actions, GameResult gameResult)
    {
        gameResult.blockingTime = action.duration;
    }

    public override ActionResult Perform(List<IAction> actions, GameResult gameResult)
    {
        return targetingPart.Perform(actions, gameResult);
    }

    public override string FillInTheBlanks(string description, int index)
    {
        // Placeholders: {0} damage dice text, {1} radius.
        return string.Format(description, damageToOthers[index].AsString(), damageRadius[index]);
    }
}
