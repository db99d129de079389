/*
 * Connects the aura bullet ability to line-aim targeting. Init builds the AuraBullet for the
 * current level and registers it with the targeting part. CreateTargetingEvent supplies the aiming
 * parameters. OnTargetSelected stores the chosen trajectory on both the targeting part and the
 * action. OnTargetConfirmed turns the actor and sets the blocking time, and Perform delegates to
 * the targeting part.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(TargetingPart))]

public class AuraBulletAnimated : AbilityAction, TargetingAction {

    private const string CLIP_NAME = "AuraBullet";

    public GameObject bullet;
    public Dice[] damage;
    public int[] toHit;

    protected override void Awake() {
        base.Awake();
        targetingPart = new TargetingPart(this, animationTrigger);
    }

    public override void Init(params object[] args) {
        action = new AuraBullet(bullet, damage[ability.level], toHit[ability.level], ability.level == Ability.MAX_LEVEL, FindActionDuration(CLIP_NAME));
        if (args != null) {
            // An int in the first argument is forwarded to SetAction. A null args array uses the
            // overload without it.
            targetingPart.SetAction(action, (int)args[0]);
        }
        else {
            targetingPart.SetAction(action);
        }
    }

    public Dictionary<string, object> CreateTargetingEvent(List<IAction> actions, GameResult gameResult) {
        Actor a = action.actor;
        Vector3 actorPosition = a.transform.position;
        // Truncates the world position to whole tile coordinates for the shooter.
        int x = (int)actorPosition.x;
        int y = (int)actorPosition.y;
        Vector2 shooterPosition = new Vector2(x, y);
        List<Vector2> visibleTargets = targetingPart.ValidShootingLineTargets(action.actor);
        // With no valid targets the cursor starts on the shooter's tile. Otherwise it starts on
        // the first target listed.
        Vector2 cursorPos = visibleTargets.Count == 0 ? shooterPosition : visibleTargets[0];

        Dictionary<string, object> argss = new Dictionary<string, object>();
        argss.Add("shooter", shooterPosition);
        argss.Add("los", action.actor.fov);
        argss.Add("range", action.actor.fov.size);
        argss.Add("mode", Targeting.LINE_AIM);
        argss.Add("cursor", cursorPos);
        argss.Add("targets", visibleTargets);
        argss.Add("level", action.actor.game.level);
        argss.Add("reflective", false);
        argss.Add("shooting", true);

        return argss;
    }

    public bool OnTargetSelected(Dictionary<string, object> args) {
        object trj;
        if (args != null && args.TryGetValue("trajectory", out trj)) {
            targetingPart.trajectory = (Vector2[])trj;
            // Rejects an empty trajectory, since OnTargetConfirmed reads its first tile.
            if (targetingPart.trajectory.Length > 0) {
                ((AuraBullet)action).trajectory = targetingPart.trajectory;
                return true;
            }
                
        }
        return false;
    }

    public void OnTargetConfirmed(List<IAction> actions, GameResult gameResult) {
        action.actor.OnFacingDirectionChanged(targetingPart.trajectory[0].x - action.actor.transform.position.x);
        // Blocks for the clip, a quarter-second margin and the bullet's flight. For example, 0.5 +
        // 0.25 + 8 × 0.05 = 1.15 s for an 8-tile path.
        gameResult.blockingTime = action.duration + 0.25f + AuraBullet.FLYING_TIME * targetingPart.trajectory.Length;
    }

    public override ActionResult Perform(List<IAction> actions, GameResult gameResult) {
        return targetingPart.Perform(actions, gameResult);
    }

    public override string FillInTheBlanks(string description, int index) {
        // The to-hit bonus is passed to the format only when positive, so only those descriptions
        // can use a second placeholder.
        if (toHit[index] > 0) {
            return string.Format(description, damage[index].AsString(), toHit[index]);
        }
        else {
            return string.Format(description, damage[index].AsString());
        }
    }
}
