/*
 * Connects the railgun ability to direction-aim targeting. Init builds the AuraRailgun with the
 * level's SP limit. CreateTargetingEvent starts the aim toward the closest target within a
 * per-level range. OnTargetSelected stores the trajectory on the targeting part and on the action.
 * OnTargetConfirmed faces the actor along it, and Perform runs through the targeting part.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(TargetingPart))]

public class AuraRailgunAnimated : AbilityAction, TargetingAction {

    private const string CLIP_NAME = "AuraRailgun";

    public GameObject[] beams;
    public int[] limit;
    public int[] range;

    protected override void Awake() {
        base.Awake();
        targetingPart = new TargetingPart(this, animationTrigger);
    }
    
    public override void Init(params object[] args) {
        action = new AuraRailgun(beams, limit[ability.level], FindActionDuration(CLIP_NAME));
        if (args != null) {
            targetingPart.SetAction(action, (int)args[0]);
        }
        else {
            targetingPart.SetAction(action);
        }
    }

    public Dictionary<string, object> CreateTargetingEvent(List<IAction> actions, GameResult gameResult) {
        Actor a = action.actor;
        Vector3 actorPosition = a.transform.position;
        int x = (int)actorPosition.x;
        int y = (int)actorPosition.y;

        Dictionary<string, object> argss = new Dictionary<string, object>();
        argss.Add("shooter", new Vector2(x, y));
        argss.Add("dir", targetingPart.DirectionToClosestTarget(a));
        // Range comes from its own per-level array, separate from limit. Both arrays therefore
        // need an entry for every ability level.
        argss.Add("range", range[ability.level]);
        argss.Add("mode", Targeting.DIRECTION_AIM);
        argss.Add("level", a.game.level);
        argss.Add("shooting", true);

        return argss;
    }

    public bool OnTargetSelected(Dictionary<string, object> args) {
        object trj;
        if (args != null && args.TryGetValue("trajectory", out trj)) {
            targetingPart.trajectory = (Vector2[])trj;
            ((AuraRailgun)action).trajectory = targetingPart.trajectory;
            return true;
        }
        return false;
        
    }

    public void OnTargetConfirmed(List<IAction> actions, GameResult gameResult) {
        // Passes the horizontal offset from the actor to the first trajectory tile, which decides
        // the facing.
        action.actor.OnFacingDirectionChanged(targetingPart.trajectory[0].x - action.actor.transform.position.x);
        gameResult.blockingTime = action.duration;
    }

    public override ActionResult Perform(List<IAction> actions, GameResult gameResult) {
        return targetingPart.Perform(actions, gameResult);
    }

    protected override bool OnCanPerform(bool isPlayer, Actor actor) {
        // Only exactly zero SP blocks the ability, and only the player gets the localized message.
        // Any positive amount is allowed, because OnPerform spends whatever is available up to the
        // limit.
        if (actor.stats.sp.currentValue == 0) {
            if (isPlayer) {
                EventManager.TriggerEvent("log", new Dictionary<string, object>() { { "message", LocalizationManager.instance.GetLocalizedValue("not_enough_sp") } });
            }
            return false;
        }
        return true;
    }

    public override string FillInTheBlanks(string description, int index) {
        // The limit appears in descriptions only when positive. This matches OnPerform, where a
        // non-positive limit means uncapped.
        if (limit[index] > 0) {
            return string.Format(description, range[index], limit[index]);
        }
        else {
            return string.Format(description, range[index]);
        }
    }
}
