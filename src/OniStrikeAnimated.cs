/*
 * Unity component that builds an OniStrike for the current ability level and sets up
 * perpendicular-line targeting of range 1, aimed toward the closest target. The first cell of the
 * selected trajectory becomes the strike placement. Targeting is delegated to a TargetingPart
 * created in Awake.
 */
using System.Collections.Generic;
using UnityEngine;

public class OniStrikeAnimated : AbilityAction, TargetingAction {
	
	private const string CLIP_NAME = "Shutter";
	
	public Dice[] damage;
	public int[] count;
	public AudioClip sfx;
	
	public OniStrikeAnimated () {
	}
	
	protected override void Awake () {
		base.Awake();
		this.targetingPart = new TargetingPart(this, animationTrigger);
	}
	
	/// <summary>
	/// Scaling is enabled only at Ability.MAX_LEVEL, and args[0], when given, must be an int.
	/// </summary>
	public override void Init (params object[] args) {
		this.action = new OniStrike(
			this, this.damage[ability.level],
			this.count[ability.level], this.sfx,
			ability.level == Ability.MAX_LEVEL, FindActionDuration(CLIP_NAME)
		);
		if (args != null) {
			this.targetingPart.SetAction(this.action, (int) args[0]);
		} else {
			this.targetingPart.SetAction(this.action);
		}
	}
	
	public Dictionary<string, object> CreateTargetingEvent (List<IAction> actions, GameResult gameResult) {
		Actor performer = action.actor;
		Vector3 pos = performer.transform.position;
		int x = (int) pos.x;
		int y = (int) pos.y;

		Dictionary<string, object> eventArgs = new Dictionary<string, object>();
		eventArgs.Add("shooter", new Vector2(x, y));
		eventArgs.Add("dir", this.targetingPart.DirectionToClosestTarget(performer));
		eventArgs.Add("range", 1);
		eventArgs.Add("mode", (int) LineTargeting.Mode.PERPENDICULAR_LINE);
		eventArgs.Add("level", performer.game.level);
		return eventArgs;
	}
	
	public bool OnTargetSelected (Dictionary<string, object> args) {
		object result = null;
		if ((args != null) && args.TryGetValue("trajectory", out result)) {
			this.targetingPart.trajectory = (Vector2[]) result;
			((OniStrike) this.action).placement = this.targetingPart.trajectory[0];
			return true;
		}
		return false;
	}
	
	public void OnTargetConfirmed (List<IAction> actions, GameResult gameResult) {
		action.actor.OnFacingDirectionChanged(targetingPart.trajectory[0].x - action.actor.transform.position.x);
		// Unlike Impale, no per-cell flight time is added; the push animation is reported
		// separately as a side effect.
		gameResult.blockingTime = this.action.duration;
	}
	
	public override ActionResult Perform (List<IAction> actions, GameResult gameResult) {
		return targetingPart.Perform(actions, gameResult); 
	}
	
	/// <summary>
	/// Placeholders are {0} damage and {1} paralysis turns.
	/// </summary>
	public override string FillInTheBlanks (string description, int index) {
		return string.Format(description, this.damage[index].AsString(), this.count[index]);
	}
}
