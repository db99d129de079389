using UnityEngine;
using System.Collections.Generic;
using WelneTro.Locale;

/// <summary>
/// Builds a Slash action from four per-level arrays and runs one-tile direction targeting through a
/// TargetingPart. The chosen first position becomes the action's placement, and Perform hands the
/// work to the TargetingPart.
/// </summary>
public class SlashAnimated : AbilityAction, TargetingAction
{
    private const string CLIP_NAME = "Slash";
    public Dice[] damage;
    public int[] hpLossOnTurn;
    public int[] hpLossOnMovement;
    public int[] turns;
    public AudioClip sfx;

    protected override void Awake()
    {
        base.Awake();
        targetingPart = new TargetingPart(this, animationTrigger);
    }

    public override void Init(params object[] args)
    {
        // All four arrays are read at ability.level, so each needs an entry for every level;
        // scaling applies only at Ability.MAX_LEVEL.
        action = new Slash(damage[ability.level], hpLossOnTurn[ability.level], hpLossOnMovement[ability.level], turns[ability.level], sfx, ability.level == Ability.MAX_LEVEL, FindActionDuration(CLIP_NAME));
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
        // The shooter is the caster's position truncated to whole numbers, and the initial
        // direction points at the closest target.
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
        if(args != null && args.TryGetValue("trajectory", out trajectory))
        {
            targetingPart.trajectory = (Vector2[])trajectory;
            ((Slash)action).placement = targetingPart.trajectory[0];
            return true;
        }
        return false;
    }

    public void OnTargetConfirmed(List<IAction> actions, GameResult gameResult)
    {
        // Facing follows the x offset of the target tile from the caster.
        action.actor.OnFacingDirectionChanged(targetingPart.trajectory[0].x - action.actor.transform.position.x);
        gameResult.blockingTime = action.duration;
    }

    public override ActionResult Perform(List<IAction> actions, GameResult gameResult)
    {
        return targetingPart.Perform(actions, gameResult);
    }

    public override string FillInTheBlanks(string description, int index)
    {
        // Four values are always supplied, as {0} to {3}: the damage dice, the hp loss per turn,
        // the hp loss per move and the turns.
        return string.Format(description, damage[index].AsString(), hpLossOnTurn[index], hpLossOnMovement[index], turns[index]);
    }
}
