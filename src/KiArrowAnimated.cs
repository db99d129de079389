/*
 * Scene component that builds a KiArrow action for the ability's current level and runs line
 * targeting for it. Awake creates the TargetingPart, and Init builds the action from the per-level
 * arrays and binds it. CreateTargetingEvent describes the targeting request, OnTargetSelected
 * stores the chosen path on both the targeting part and the action, and OnTargetConfirmed turns
 * the actor and sets how long the game blocks. LaunchArrow lets the action fire an arrow after a
 * delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class KiArrowAnimated : AbilityAction, TargetingAction
{
    private const string CLIP_NAME = "KannushiKiArrow";

    public GameObject arrow;
    /// <summary>
    /// Each per-level array is indexed by ability.level and needs an entry for every level up to
    /// Ability.MAX_LEVEL.
    /// </summary>
    public Color[] colours;
    public Dice[] damage;
    public int[] toHit;
    public int[] projectiles;
    public float arrowDelay = 0.15f;

    protected override void Awake()
    {
        base.Awake();
        targetingPart = new TargetingPart (this, animationTrigger);
    }

    public override void Init(params object[] args)
    {
        // The duration is the clip length plus one arrowDelay per level: at level 2 with 0.15 s it
        // adds 0.3 s. The flag is true only at the top level.
        action = new KiArrow(this, damage[ability.level], toHit[ability.level], projectiles[ability.level], arrow, arrowDelay, colours, 
            ability.level == Ability.MAX_LEVEL, FindActionDuration(CLIP_NAME) + ability.level * arrowDelay);
        // An optional first argument is cast to int and passed along; without args the action is
        // bound alone.
        if (args != null) {
            targetingPart.SetAction(action, (int)args[0]);
        } else {
            targetingPart.SetAction(action);
        }
    }

    public Dictionary<string, object> CreateTargetingEvent(List<IAction> actions, GameResult gameResult)
    {
        Actor actor = action.actor;
        Vector3 position = actor.transform.position;
        int xx = ((int)position.x);
        int yy = ((int)position.y);
        Vector2 shooter = new Vector2(xx, yy);
        List<Vector2> targets = targetingPart.ValidShootingLineTargets(action.actor);
        // The cursor starts on the first valid target, or on the shooter's own cell when there is
        // none.
        Vector2 cursor = (targets.Count == 0) ? shooter : targets[0];
        Dictionary<string, object> targetingEvent = new Dictionary<string, object>
        {
            { "shooter", shooter },
            { "los", action.actor.fov },
            { "range", action.actor.fov.size },
            { "mode", TargetingMode.Targeting.LINE },
            { "cursor", cursor },
            { "targets", targets },
            { "level", action.actor.game.level },
            { "reflective", true },
            { "shooting", true }
        };
        return targetingEvent;
    }

    public bool OnTargetSelected(Dictionary<string, object> args)
    {
        object trajectory = null;
        if (args != null && args.TryGetValue("trajectory", out trajectory))
        {
            // The value is cast to Vector2[]. An empty path is stored on the targeting part but
            // not on the action, and the selection is rejected.
            targetingPart.trajectory = (Vector2[])trajectory;
            if (targetingPart.trajectory.Length > 0) {
                ((KiArrow)action).trajectory = targetingPart.trajectory;
                return true;
            }
        }
        return false;
    }

    public void OnTargetConfirmed(List<IAction> actions, GameResult gameResult)
    {
        // Facing follows the sign of the x offset from the actor to the first trajectory cell.
        action.actor.OnFacingDirectionChanged(targetingPart.trajectory[0].x - action.actor.transform.position.x);
        // Blocking covers the action duration plus flight time: a 10-cell path adds 10 ×
        // FLYING_TIME.
        gameResult.blockingTime = action.duration + KiArrow.FLYING_TIME * targetingPart.trajectory.Length;
    }

    public override ActionResult Perform(List<IAction> actions, GameResult gameResult)
    {
        return targetingPart.Perform(actions, gameResult);
    }

    /// <summary>
    /// Coroutine that waits delay seconds and then makes the action launch its arrow.
    /// </summary>
    public IEnumerator LaunchArrow(float delay)
    {
        yield return new WaitForSeconds (delay);
        ((KiArrow)action).LaunchArrow();
    }

    public override string FillInTheBlanks(string description, int index)
    {
        // Placeholders: {0} projectile count, {1} damage dice text, {2} to-hit bonus, all for the
        // given level index.
        return string.Format(description, projectiles[index], damage[index].AsString(), toHit[index]);
    }
}
