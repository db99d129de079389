/*
 * Builds and targets the FreezingHug action. Init picks per-level values from parallel arrays
 * indexed by ability.level and gives the action to a TargetingPart. The targeting callbacks then
 * offer a one-tile melee choice, store the chosen tile as the action's placement, and set how long
 * the game blocks while the clip plays. Perform delegates to the TargetingPart.
 */
using System.Collections.Generic;

using UnityEngine;

public class FreezingHugAnimated : AbilityAction, TargetingAction {

    const string CLIP_NAME = "FreezingHug";

    public int[] damage;
    public int[] slowdown;
    public int[] count;

    protected override void Awake() {
    	base.Awake ();
    	targetingPart = new TargetingPart (this, this.animationTrigger);
    }

    public override void Init(params object[] args) {
        
        // Each array needs an entry for every ability level. Scaling is switched on only at
        // Ability.MAX_LEVEL, and the duration is looked up by the clip name.
        action = new FreezingHug (damage [ability.level], slowdown [ability.level], count [ability.level], ability.level == Ability.MAX_LEVEL, FindActionDuration (CLIP_NAME));

        // When args is supplied, its first element is cast to int and passed to the TargetingPart
        // along with the action.
        if (args != null) {
            targetingPart.SetAction (action, (int)args [0]);
        } else {
            targetingPart.SetAction (action);
        }
    }

	#region TargettingAction implementation

	public Dictionary<string, object> CreateTargetingEvent(List<IAction> actions, GameResult gameResult) {

        Actor actor = action.actor;
        Vector3 pos = actor.transform.position;
        // Truncates the position to whole tile coordinates, so 3.7 becomes 3.
        int x = (int)pos.x;
        int y = (int)pos.y;
        
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("shooter", new Vector2((float)x, (float)y));
    	data.Add("dir", targetingPart.DirectionToClosestTarget(actor));
    	data.Add("range", 1);
    	data.Add("mode", (int)TargetMode.Melee);
    	data.Add("level", actor.game.level);

        return data;
    }

    public bool OnTargetSelected(Dictionary<string, object> args) {

        object trajectory = null;

        // A selection without a trajectory key is rejected. Only the first trajectory tile becomes
        // the placement.
        if (args != null && args.TryGetValue("trajectory", out trajectory)) {
            targetingPart.trajectory = (Vector2[])trajectory;
            ((FreezingHug)action).placement = targetingPart.trajectory [0];
            return true;
        }

        return false;
    }

    public void OnTargetConfirmed(List<IAction> actions, GameResult gameResult) {
    	// Facing follows the sign of the x offset from the actor to the target tile.
    	action.actor.OnFacingDirectionChanged (targetingPart.trajectory [0].x - action.actor.transform.position.x);
    	gameResult.blockingTime = action.duration;
    }

    #endregion

    public override ActionResult Perform(List<IAction> actions, GameResult gameResult) {
        return targetingPart.Perform (actions, gameResult);
    }

    public override string FillInTheBlanks(string description, int index) {
        // Slowdown is shown negated, so a stored -2 reads as 2.
        return System.String.Format (description, damage [index], slowdown [index]*-1, count [index]);
    }
}
