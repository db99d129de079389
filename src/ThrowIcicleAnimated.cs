/*
 * Sets up ThrowIcicle as a ranged, shooting-line target choice. Init builds the action from
 * per-level arrays. CreateTargetingEvent gives the targeting layer the shooter tile, field of
 * view, valid targets and a starting cursor. OnTargetSelected copies the chosen path into the
 * action. OnTargetConfirmed then turns the actor and sets a blocking time that covers both the
 * animation and the flight.
 */
using System.Collections.Generic;
using UnityEngine;

public class ThrowIcicleAnimated : AbilityAction, TargetingAction {
	
    const string CLIP_NAME = "ThrowIcicle";

    public GameObject icicle;

	public Dice[] icicleDamage;
	public int[] icicletoHit;

	public float[] freezingChance;
	public int[] freezingDamage;
	public int[] freezingSlowdown;
	public int[] freezingTurns;

    protected override void Awake() {
        base.Awake();
        targetingPart = new TargetingPart(this, this.animationTrigger);
    }

    public override void Init(params object[] args) {

        // Scaling is on only at Ability.MAX_LEVEL, and every per-level array must have an entry at
        // ability.level.
        action = new ThrowIcicle(icicle, icicleDamage[ability.level], icicletoHit[ability.level],
            freezingChance[ability.level], freezingDamage[ability.level], freezingSlowdown[ability.level],
            freezingTurns[ability.level], ability.level == Ability.MAX_LEVEL, FindActionDuration(CLIP_NAME));

        if (args != null) {
            targetingPart.SetAction(action, (int)args[0]);
        } else {
            targetingPart.SetAction(action);
        }
    }

    #region TargettingAction implementation

    public Dictionary<string, object> CreateTargetingEvent(List<IAction> actions, GameResult gameResult) {
        
        Actor actor = action.actor;
        Vector3 pos = actor.transform.position;
        int x = (int)pos.x;
        int y = (int)pos.y;

        //default cursor is on actor
        Vector2 defaultCursor = new Vector2 ((float)x, (float)y);
        // The order of this list decides where the cursor starts.
        List<Vector2> validTargets = targetingPart.ValidShootingLineTargets (action.actor);

        // if there are targets the cursor will start on closest target
        Vector2 cursor = (validTargets.Count == 0 ? defaultCursor : validTargets[0]);

        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("shooter", defaultCursor);

        data.Add("los", action.actor.fov);
        // Range is taken from the field-of-view size.
        data.Add("range", action.actor.fov.size);

        data.Add("mode", (int)TargetMode.BowAttack);
        data.Add("cursor", cursor);
        data.Add("targets", validTargets);

        data.Add("level", action.actor.game.level);
        data.Add("reflective", false);
        data.Add("shooting", true);

        return data;
    }

    public bool OnTargetSelected(Dictionary<string, object> args) {

        object trajectory = null;

        if (args != null && args.TryGetValue("trajectory", out trajectory)) {
            targetingPart.trajectory = (Vector2[])trajectory;
            // An empty path is refused, so the action never receives a trajectory without a first
            // tile, though the TargetingPart still holds the empty array.
            if (targetingPart.trajectory.Length > 0) {
                ((ThrowIcicle)action).trajectory = targetingPart.trajectory;
                return true;
            }
        }

        return false;
    }

    public void OnTargetConfirmed(List<IAction> actions, GameResult gameResult) {

        action.actor.OnFacingDirectionChanged(targetingPart.trajectory[0].x - action.actor.transform.position.x);

        // Blocking time is the clip duration plus 0.1 s plus the per-tile flight time times the
        // path length. For example, a 0.5 s clip with 0.05 s per tile over 6 tiles gives 0.5 + 0.1
        // + 0.3 = 0.9 s.
        gameResult.blockingTime = action.duration + 0.1f + ConjureFire.FLYING_TIME * targetingPart.trajectory.Length;
    }

    #endregion

    public override ActionResult Perform(List<IAction> actions, GameResult gameResult) {
        return targetingPart.Perform(actions, gameResult);
    }

    public override string FillInTheBlanks(string description, int index) {

    	// How many format arguments are passed depends on the level's values. To-hit is included
    	// only when it is positive, and freeze chance only when both to-hit and chance are
    	// positive. Chance is shown as a percent, so 0.3 reads as 30.
    	if (icicletoHit [index] > 0) {
    		if (freezingChance [index] > 0) {
				return System.String.Format (description, icicleDamage [index].AsString (), icicletoHit [index], freezingChance [index]*100);
			} else {
				return System.String.Format (description, icicleDamage [index].AsString (), icicletoHit [index]);
			}
    	} else {
    		return System.String.Format (description, icicleDamage [index].AsString ());
    	}

    }
}
