/*
 * Ties Passwall to an ability's level and to a one-cell direction aim at an adjacent wall.
 * OnCanPerform allows use only for a mobile actor next to a wall, and logs the reason for the
 * player otherwise. CreateTargetingEvent points the aim at a wall. The first selected cell becomes
 * the action's placement, and confirmation sets facing and blocking time.
 */
using System.Collections.Generic;
using UnityEngine;

public class PasswallAnimated : AbilityAction, TargetingAction {
	const string CLIP_NAME = "Passwall";
	public int[] turns;

	protected override void Awake() {
		base.Awake();
		targetingPart = new TargetingPart(this, animationTrigger);
	}

	public override void Init(params object[] args) {
		action = new Passwall(turns[ability.level], FindActionDuration(CLIP_NAME));
		if (args != null)
			targetingPart.SetAction(action, (int)args[0]);
		else
			targetingPart.SetAction(action);
	}

	protected override bool OnCanPerform(bool isPlayer, Actor actor) {
		// Immobile actors are refused before any wall check.
		if (!actor.status.canMove) {
			if (isPlayer) {
				EventManager.TriggerEvent("log", new Dictionary<string, object>() {
					{ "message", LocalizationManager.instance.GetLocalizedValue("ability_unusable_immobilized") }
				});
			}
			return false;
		}
		Level level = actor.game.level;
		Vector3 actorPos = actor.transform.position;
		int actorPosX = (int)actorPos.x;
		int actorPosY = (int)actorPos.y;

		// mapLayer is indexed [y, x], and null cells count as no wall; the first wall found among
		// SquareGrid.DIRS permits use.
		foreach (Vec2d dir in SquareGrid.DIRS)
			if (level.mapLayer[actorPosY + dir.y, actorPosX + dir.x] != null
			    && level.mapLayer[actorPosY + dir.y, actorPosX + dir.x].wall)
				return true;

		// Only the player gets a log line; AI actors are refused silently.
		if (isPlayer) {
			EventManager.TriggerEvent("log", new Dictionary<string, object>() {
				{ "message", LocalizationManager.instance.GetLocalizedValue("passwall_needs_wall") }
			});
			return false;
		}

		if (!actor.status.canMove && isPlayer) {
			EventManager.TriggerEvent("log", new Dictionary<string, object>() {
				{ "message", LocalizationManager.instance.GetLocalizedValue("ability_unusable_immobilized") }
			});
		}
		return false;
	}

	public Dictionary<string, object> CreateTargetingEvent(List<IAction> actions, GameResult gameResult) {
		Actor actor = action.actor;
		Level level = action.actor.game.level;
		Vector3 actorPos = actor.transform.position;

		int actorPosX = (int)actorPos.x;
		int actorPosY = (int)actorPos.y;
		// Stays zero when no neighbor is a wall.
		Vector3 dirVector = Vector3.zero;
		foreach (Vec2d dir in SquareGrid.DIRS)
			if (level.mapLayer[actorPosY + dir.y, actorPosX + dir.x] != null
			    && level.mapLayer[actorPosY + dir.y, actorPosX + dir.x].wall) {
				dirVector = dir.ToVector3();
				break;
			}
		// A left-facing actor with a wall on its left aims there, even if DIRS listed another wall
		// first, for example with walls both above and to the left.
		if (!actor.facingRight && level.mapLayer[actorPosY, actorPosX - 1] != null
		    && level.mapLayer[actorPosY, actorPosX - 1].wall)
			dirVector = new Vector3(-1, 0, 0);

		Dictionary<string, object> eventArgs = new Dictionary<string, object>();
		eventArgs.Add("shooter", new Vector2(actorPosX, actorPosY));
		eventArgs.Add("dir", dirVector);
		eventArgs.Add("range", 1);
		eventArgs.Add("mode", Targeting.DIRECTION_AIM);
		eventArgs.Add("level", actor.game.level);
		return eventArgs;
	}

	public bool OnTargetSelected(Dictionary<string, object> args) {
		object outObj = null;
		if (args != null && args.TryGetValue("trajectory", out outObj)) {
			targetingPart.trajectory = (Vector2[])outObj;
			((Passwall)action).placement = targetingPart.trajectory[0];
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
		// Only the turn count is formatted, as {0}.
		return string.Format(description, turns[index]);
	}
}
