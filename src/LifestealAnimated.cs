using UnityEngine;
using System.Collections.Generic;
using WelneTro.Locale;
using WelneTro.Events;

/// <summary>
/// Builds a Lifesteal action from per-level damage dice and runs one-tile direction targeting
/// through a TargetingPart. The first trajectory position is stored as the action's placement.
/// </summary>
public class LifestealAnimated : AbilityAction, TargetingAction
{
    private const string CLIP_NAME = "Lifesteal";
    public Dice[] damage;
    public AudioClip sfx;

    protected override void Awake()
    {
        base.Awake();
        targetingPart = new TargetingPart(this, animationTrigger);
    }

    public override void Init(params object[] args)
    {
        action = new Lifesteal(damage[ability.level], sfx, ability.level == Ability.MAX_LEVEL, FindActionDuration(CLIP_NAME));
        if(args != null)
        {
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
        Vector3 initialPos = actor.transform.position;
        int x = (int)initialPos.x;
        int y = (int)initialPos.y;
        // Aiming starts in the direction of the closest target, with a range of one tile around
        // the caster's truncated position.
        return new Dictionary<string, object>{
            {"shooter", new Vector2(x, y)},
            {"dir", targetingPart.DirectionToClosestTarget(actor)},
            {"range", 1},
            {"mode", Targeting.DIRECTION_AIM},
            {"level", actor.game.level}
        };
    }

    public bool OnTargetSelected(Dictionary<string, object> args)
    {
        object trajectory;
        // Unlike ConjureFireAnimated, there is no length check here; trajectory[0] is read right
        // away, so the targeting result must hold at least one position.
        if(args != null && args.TryGetValue("trajectory", out trajectory))
        {
            targetingPart.trajectory = (Vector2[])trajectory;
            ((Lifesteal)action).placement = targetingPart.trajectory[0];
            // Selection succeeds even on an empty tile, in which case Lifesteal finds no target
            // and does nothing.
            return true;
        }
        return false;
    }

    public void OnTargetConfirmed(List<IAction> actions, GameResult gameResult)
    {
        action.actor.OnFacingDirectionChanged(targetingPart.trajectory[0].x - action.actor.transform.position.x);
        // Blocking lasts only the clip duration found in Init.
        gameResult.blockingTime = action.duration;
    }

    public override ActionResult Perform(List<IAction> actions, GameResult gameResult)
    {
        return targetingPart.Perform(actions, gameResult);
    }

    public override string FillInTheBlanks(string description, int index)
    {
        // {0} is the damage dice text for the given level.
        return string.Format(description, damage[index].AsString());
    }
}
