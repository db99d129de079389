/*
 * Binds BreathFire to an ability's level and to direction-aim targeting whose range is that
 * level's fireLineLength. Init builds the action, and CreateTargetingEvent seeds the aim toward
 * the closest target. OnTargetSelected passes the chosen trajectory to the action, and
 * OnTargetConfirmed sets facing and blocking time.
 */
using System.Collections.Generic;
using UnityEngine;

public class BreathFireAnimated : AbilityAction, TargetingAction {
	const string CLIP_NAME = "Breath";
	public GameObject fireBreath;
	public GameObject fireCloud;
	public int[] fireLineLength;
	public Dice[] fireDamage;
	public float fireCloudLifeSpan;
	public float fireDelay = 0.05f;
	public int[] burnDuration;

	protected override void Awake() {
		base.Awake();
		targetingPart = new TargetingPart(this, animationTrigger);
	}

	public override void Init(params object[] args) {
		// The per-level arrays are indexed by ability.level; scaling is on only at MAX_LEVEL.
		action = new BreathFire(this, fireBreath, fireCloud, fireDamage[ability.level],
		                        fireDelay, fireCloudLifeSpan, burnDuration[ability.level],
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
		// The aim opens pointing at the nearest target, as found by targetingPart.
		eventArgs.Add("dir", targetingPart.DirectionToClosestTarget(actor));
		eventArgs.Add("range", fireLineLength[ability.level]);
		eventArgs.Add("mode", Targeting.DIRECTION_AIM);
		eventArgs.Add("level", actor.game.level);
		eventArgs.Add("border", 1);
		eventArgs.Add("shooting", true);
		return eventArgs;
	}

	public bool OnTargetSelected(Dictionary<string, object> args) {
		object outObj = null;
		if (args != null && args.TryGetValue("trajectory", out outObj)) {
			targetingPart.trajectory = (Vector2[])outObj;
			((BreathFire)action).trajectory = targetingPart.trajectory;
			return true;
		}
		return false;
	}

	public void OnTargetConfirmed(List<IAction> actions, GameResult gameResult) {
		action.actor.OnFacingDirectionChanged(targetingPart.trajectory[0].x -
		                                      action.actor.transform.position.x);
		// Matches the last fire coroutine: a duration of 0.4 with 4 cells at 0.05 gives 0.4 + 0.2
		// = 0.6 s.
		gameResult.blockingTime = action.duration + fireDelay * targetingPart.trajectory.Length;
	}

	public override ActionResult Perform(List<IAction> actions, GameResult gameResult) {
		return targetingPart.Perform(actions, gameResult);
	}

	public override string FillInTheBlanks(string description, int index) {
		// Levels with no burn pass only the damage, so their description can use only {0}.
		if (burnDuration[index] > 0)
			return string.Format(description, fireDamage[index].AsString(), burnDuration[index]);
		else
			return string.Format(description, fireDamage[index].AsString());
	}
}
