/*
 * Ties the Bakunyan action to an ability's level and to line-aim targeting. Init builds the action
 * from the per-level arrays. CreateTargetingEvent feeds the targeting UI, OnTargetSelected hands
 * the chosen paths to the action, and OnTargetConfirmed turns the actor and sets how long play
 * blocks.
 */
using System.Collections.Generic;
using UnityEngine;

public class BakunyanAnimated : AbilityAction, TargetingAction {
	const string CLIP_NAME = "Bakunyan";
	public GameObject bakunyan;
	public GameObject fireCloud;
	public float fireCloudLifeSpan;
	public Dice[] centerDamage;
	public Dice[] peripheralDamage;

	protected override void Awake() {
		base.Awake();
		targetingPart = new TargetingPart(this, animationTrigger);
	}

	/// <summary>
	/// ability.level indexes both damage arrays, and only MAX_LEVEL turns on scaling; an int in
	/// args[0] is passed on to SetAction.
	/// </summary>
	public override void Init(params object[] args) {
		action = new Bakunyan(bakunyan, fireCloud, fireCloudLifeSpan, centerDamage[ability.level], peripheralDamage[ability.level],
		                      ability.level == Ability.MAX_LEVEL, FindActionDuration(CLIP_NAME));		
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
		Vector2 actorPos2D = new Vector2(actorPosX, actorPosY);
		List<Vector2> targets = targetingPart.ValidShootingLineTargets(action.actor);
		// With no valid targets, the cursor starts on the shooter's own cell.
		Vector2 firstTarget = targets.Count == 0 ? actorPos2D : targets[0];
		Dictionary<string, object> eventArgs = new Dictionary<string, object>();
		eventArgs.Add("shooter", actorPos2D);
		eventArgs.Add("los", action.actor.fov);
		eventArgs.Add("range", action.actor.fov.size);
		eventArgs.Add("mode", Targeting.LINE_AIM);
		eventArgs.Add("cursor", firstTarget);
		eventArgs.Add("targets", targets);
		eventArgs.Add("level", action.actor.game.level);
		eventArgs.Add("reflective", false);
		eventArgs.Add("radius", 1);
		eventArgs.Add("shooting", true);
		return eventArgs;
	}

	public bool OnTargetSelected(Dictionary<string, object> args) {
		object outObj = null;
		// Only a non-empty trajectory is accepted, and the args must then also hold a "secondary
		// trajectory" entry, since the dictionary indexer throws when the key is missing.
		if (args != null && args.TryGetValue("trajectory", out outObj)) {
			targetingPart.trajectory = (Vector2[])outObj;
			if (targetingPart.trajectory.Length > 0) {
				((Bakunyan)action).trajectory = targetingPart.trajectory;
				((Bakunyan)action).secondaryTrajectory = (Vector2[])args["secondary trajectory"];
				return true;
			}
		}
		return false;
	}

	public void OnTargetConfirmed(List<IAction> actions, GameResult gameResult) {
		action.actor.OnFacingDirectionChanged(targetingPart.trajectory[0].x -
		                                      action.actor.transform.position.x);
		// Covers the animation, a 0.1 s pad, the flight and the cloud's life: duration 0.5, 5
		// cells and a life of 0.4 give 0.5 + 0.1 + 0.3 + 0.4 = 1.3 s.
		gameResult.blockingTime = action.duration + 0.1f + Bakunyan.FLYING_TIME *
		targetingPart.trajectory.Length + fireCloudLifeSpan;
	}

	public override ActionResult Perform(List<IAction> actions, GameResult gameResult) {
		return targetingPart.Perform(actions, gameResult);
	}

	public override string FillInTheBlanks(string description, int index) {
		// Placeholder {0} is peripheral damage and {1} is center damage.
		return string.Format(description, peripheralDamage[index].AsString(), centerDamage[index].AsString());
	}
}
