/*
 * Wires Crush to an ability's level and to one-cell direction-aim targeting. Init builds the
 * action from the per-level damage and count. The selected trajectory's first cell becomes the
 * action's placement, and confirmation turns the actor toward it and blocks play for the clip's
 * duration.
 */
using System.Collections.Generic;
using UnityEngine;

public class CrushAnimated : AbilityAction, TargetingAction {
	const string CLIP_NAME = "Crush";
	public Dice[] damage;
	public int[] count;

	protected override void Awake() {
		base.Awake();
		targetingPart = new TargetingPart(this, animationTrigger);
	}

	public override void Init(params object[] args) {
		// ability.level picks the damage and the count; only the top level enables scaling.
		action = new Crush(damage[ability.level], count[ability.level],
		                   ability.level == Ability.MAX_LEVEL,
		                   FindActionDuration(CLIP_NAME));
		if (args != null)
			targetingPart.SetAction(action, (int)args[0]);
		else
			targetingPart.SetAction(action);
	}

	public Dictionary<string, object> CreateTargetingEvent(List<IAction> actions, GameResult gameResult) {
		Actor actor = action.actor;
		Vector3 actorPos = actor.transform.position;
		int actorPosX = (int)actorPos.x;
		int actorPosY = (int)actorPos.y;
		Dictionary<string, object> eventArgs = new Dictionary<string, object>();
		eventArgs.Add("shooter", new Vector2(actorPosX, actorPosY));
		// Range 1 limits the aim to an adjacent cell, opening toward the closest target.
		eventArgs.Add("dir", targetingPart.DirectionToClosestTarget(actor));
		eventArgs.Add("range", 1);
		eventArgs.Add("mode", Targeting.DIRECTION_AIM);
		eventArgs.Add("level", actor.game.level);
		return eventArgs;
	}

	public bool OnTargetSelected(Dictionary<string, object> args) {
		object outObj = null;
		if (args != null && args.TryGetValue("trajectory", out outObj)) {
			targetingPart.trajectory = (Vector2[])outObj;
			((Crush)action).placement = targetingPart.trajectory[0];
			return true;
		}
		return false;
	}

	public void OnTargetConfirmed(List<IAction> actions, GameResult gameResult) {
		action.actor.OnFacingDirectionChanged(targetingPart.trajectory[0].x -
		                                      action.actor.transform.position.x);
		gameResult.blockingTime = action.duration;
	}

	public override ActionResult Perform(List<IAction> actions, GameResult gameResult) {
		return targetingPart.Perform(actions, gameResult);
	}

	public override string FillInTheBlanks(string description, int index) {
		// Shows the raw count, while Crush itself spends energy for one fewer.
		return string.Format(description, damage[index].AsString(), count[index]);
	}
}
