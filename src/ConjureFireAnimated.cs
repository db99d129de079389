using UnityEngine;
using System.Collections.Generic;
using WelneTro.Locale;

/// <summary>
/// Builds a ConjureFire action from per-level arrays and drives line-aim targeting for it through a
/// TargetingPart. CreateTargetingEvent describes the aiming request, OnTargetSelected stores the
/// chosen trajectory in the action, and OnTargetConfirmed sets the caster's facing and how long the
/// game blocks. Perform hands the work to the TargetingPart.
/// </summary>
public class ConjureFireAnimated : AbilityAction, TargetingAction
{
    private const string CLIP_NAME = "ConjureFire";
    public GameObject fireball;
    public Dice[] fireballDamage;
    public int[] fireballtoHit;
    public Dice[] onFireDamage;
    public int[] onFireTurns;

    protected override void Awake()
    {
        base.Awake();
        // targetingPart is created only here, so Init, which calls targetingPart.SetAction without
        // a null check, relies on Awake having run first.
        targetingPart = new TargetingPart(this, animationTrigger);
    }

    public override void Init(params object[] args)
    {
        action = new ConjureFire(fireball, fireballDamage[ability.level], fireballtoHit[ability.level], onFireDamage[ability.level], onFireTurns[ability.level], ability.level == Ability.MAX_LEVEL, FindActionDuration(CLIP_NAME));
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
        Vector3 position3d = actor.transform.position;
        int x = (int)position3d.x;
        int y = (int)position3d.y;
        Vector2 position = new Vector2(x, y);
        List<Vector2> targets = targetingPart.ValidShootingLineTargets(action.actor);
        // The cursor starts on the first valid shooting-line target, or on the caster's own
        // truncated tile when there is none.
        Vector2 cursor = targets.Count == 0 ? position : targets[0];
        return new Dictionary<string, object>{
            {"shooter", position},
            {"los", action.actor.fov},
            {"range", action.actor.fov.size},
            {"mode", Targeting.LINE_AIM},
            {"cursor", cursor},
            {"targets", targets},
            {"level", action.actor.game.level},
            {"reflective", false},
            {"shooting", true}
        };
    }

    public bool OnTargetSelected(Dictionary<string, object> args)
    {
        object trajectory;
        if(args != null && args.TryGetValue("trajectory", out trajectory))
        {
            targetingPart.trajectory = (Vector2[])trajectory;
            // An empty trajectory is refused, so the action never receives a trajectory without a
            // first position.
            if(targetingPart.trajectory.Length > 0)
            {
                ((ConjureFire)action).trajectory = targetingPart.trajectory;
                return true;
            }
        }
        return false;
    }

    public void OnTargetConfirmed(List<IAction> actions, GameResult gameResult)
    {
        // Facing is driven by the x offset of the first trajectory position from the caster.
        action.actor.OnFacingDirectionChanged(targetingPart.trajectory[0].x - action.actor.transform.position.x);
        // Blocking time covers the cast clip, a 0.1 s margin and the flight; a duration of 0.5
        // with 6 positions gives 0.5 + 0.1 + 0.45 = 1.05.
        gameResult.blockingTime = action.duration + 0.1f + ConjureFire.FLYING_TIME * targetingPart.trajectory.Length;
    }

    public override ActionResult Perform(List<IAction> actions, GameResult gameResult)
    {
        return targetingPart.Perform(actions, gameResult);
    }

    public override string FillInTheBlanks(string description, int index)
    {
        // A positive to-hit bonus is added as {3}; otherwise only the fireball damage, the on-fire
        // damage and the turns are supplied.
        if(fireballtoHit[index] > 0)
        {
            return string.Format(description, fireballDamage[index].AsString(), onFireDamage[index].AsString(), onFireTurns[index], fireballtoHit[index]);
        }
        else
        {
            return string.Format(description, fireballDamage[index].AsString(), onFireDamage[index].AsString(), onFireTurns[index]);
        }
    }
}
