/*
 * Unity component that builds an Impale for the ability's current level and drives its moving-line
 * targeting. Init picks damage, bleeding and range from per-level arrays indexed by ability.level.
 * The two targeting-info methods list valid line targets within range. OnTargetSelected checks a
 * chosen trajectory and hands it to both the TargetingPart and the Impale. OnTargetConfirmed then
 * sets facing and blocking time, and Perform delegates to the TargetingPart.
 */
using System.Collections.Generic;
using UnityEngine;

public class ImpaleAnimated : AbilityAction, TargetingAction {
	
	private const string CLIP_NAME = "Impale";
	
	public GameObject tacklingOni;
	
	public Dice[] damage;
	public int[] bleedingTurns;
	public int[] range;
	public AudioClip sfx;
	
	public ImpaleAnimated () {
	}
	
	protected override void Awake () {
		base.Awake();
		this.targetingPart = new TargetingPart(this, animationTrigger);
	}
	
	/// <summary>
	/// Scaling is enabled only at Ability.MAX_LEVEL. A non-null args must hold an int at index 0,
	/// which is passed on to SetAction.
	/// </summary>
	public override void Init (params object[] args) {
		this.action = new Impale(
			tacklingOni, this.damage[ability.level],
			this.bleedingTurns[ability.level], this.sfx,
			ability.level == Ability.MAX_LEVEL,
			FindActionDuration(CLIP_NAME)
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
		Vector2 origin = new Vector2(x, y);
		List<Vector2> targets = targetingPart.ValidMovingLineTargets(action.actor, range[ability.level]);
		// The cursor starts on the first valid target, or on the actor's own cell when there is
		// none.
		Vector2 cursor = targets.Count == 0 ? origin : targets[0];
		
		Dictionary<string, object> eventArgs = new Dictionary<string, object>();
		eventArgs.Add("shooter", origin);
		eventArgs.Add("los", action.actor.fov);
		eventArgs.Add("range", this.range[ability.level]);
		eventArgs.Add("mode", (int) LineTargeting.Mode.MOVING_LINE);
		eventArgs.Add("cursor", cursor);
		eventArgs.Add("targets", targets);
		eventArgs.Add("level", action.actor.game.level);
		eventArgs.Add("reflective", false);
		eventArgs.Add("shooting", false);
		return eventArgs;
	}
	
	public Dictionary<string, object> TargetingInfo (Actor actor) {
		Vector3 pos = actor.transform.position;
		int x = (int) pos.x;
		int y = (int) pos.y;
		Vector2 origin = new Vector2(x, y);
		// Creates the targeting part if Awake has not done so yet, because this method is also
		// reached through IsValidTarget.
		if (targetingPart == null) {
			targetingPart = new TargetingPart(this, animationTrigger); 
		}
		List<Vector2> targets = targetingPart.ValidMovingLineTargets(actor, range[ability.level]);
		Vector2 cursor = targets.Count == 0 ? origin : targets[0];
		
		Dictionary<string, object> eventArgs = new Dictionary<string, object>();
		eventArgs.Add("shooter", origin);
		eventArgs.Add("los", actor.fov);
		eventArgs.Add("range", this.range[ability.level]);
		eventArgs.Add("mode", (int) LineTargeting.Mode.MOVING_LINE);
		eventArgs.Add("cursor", cursor);
		eventArgs.Add("targets", targets);
		eventArgs.Add("level", actor.game.level);
		eventArgs.Add("reflective", false);
		eventArgs.Add("shooting", false);
		return eventArgs;
	}
	
	/// <summary>
	/// Returns true only when a trajectory was supplied and passed CheckTrajectory. A rejected path
	/// logs that an empty tile is needed.
	/// </summary>
	public bool OnTargetSelected (Dictionary<string, object> args) {
		object result = null;
		if ((args != null) && args.TryGetValue("trajectory", out result)) {
			Vector2[] trajectory = (Vector2[]) result;
			if (CheckTrajectory(trajectory, action.actor.game.level)) {
				targetingPart.trajectory = trajectory;
				((Impale) action).trajectory = trajectory;
				return true;
			} else {
				EventManager.TriggerEvent(
					"log", new Dictionary<string, object>() {
						{"message",  LocalizationManager.instance.GetLocalizedValue("impale_unusable_needs_empty_tile")}
					}
				);
			}
		}
		return false;
	}
	
	public void OnTargetConfirmed (List<IAction> actions, GameResult gameResult) {
		action.actor.OnFacingDirectionChanged(targetingPart.trajectory[0].x - action.actor.transform.position.x);
		// Blocking time is the clip duration plus Glide.FLYING_TIME for each cell of the path.
		gameResult.blockingTime = this.action.duration + Glide.FLYING_TIME * targetingPart.trajectory.Length;
	}
	
	public override ActionResult Perform (List<IAction> actions, GameResult gameResult) {
		return targetingPart.Perform(actions, gameResult); 
	}
		
	/// <summary>
	/// Immobilized actors cannot use the ability; the message is logged only for the player.
	/// </summary>
	protected override bool OnCanPerform (bool isPlayer, Actor actor) {
		if (!actor.status.canMove) {
			if (isPlayer) {
				EventManager.TriggerEvent(
					"log", new Dictionary<string, object>() {
						{"message",  LocalizationManager.instance.GetLocalizedValue("ability_unusable_immobilized")}
					}
				);
			}
			return false;
		}
		return true;
	}
	
	/// <summary>
	/// Rebuilds the line the targeting UI would draw toward the target. The target is valid only if
	/// that line passes CheckTrajectory and actually contains the target's cell.
	/// </summary>
	public bool IsValidTarget (Actor actor, Actor target) {
		Vector2 targetCoordinates = new Vector2(target.transform.position.x, target.transform.position.y);
		LineTargeting lineTargeting = new LineTargeting();
		lineTargeting.Init(this.TargetingInfo(actor));
		Vector2[] trajectory = lineTargeting.GetTrajectoryForTarget(targetCoordinates);
		if (CheckTrajectory(trajectory, target.game.level)) {
			foreach (Vector2 pointInTrajectory in trajectory) {
				if (pointInTrajectory == targetCoordinates) {
					return true;
				}
			}
		}
		return false;
	}
	
	/// <summary>
	/// A path is usable when it has at least two cells, its first cell is empty, and some cell is
	/// both actor-free and traversable. The search runs from the end backwards and stops at the
	/// first such cell.
	/// </summary>
	private bool CheckTrajectory (Vector2[] trajectory, Level level) {
		if (trajectory.Length < 2 || level.ActorAt(trajectory[0]) != null) {
			return false;
		}
		for (int i = trajectory.Length - 1; i >= 0; --i) {
			Vector2 point = trajectory[i];
			if (level.ActorAt(point) == null && level.mapLayer[(int) point.y, (int) point.x].traversable) {
				return true;
			} 
		}
		return false;
	}
	
	/// <summary>
	/// Placeholders are {0} range and {1} damage, plus {2} bleeding turns only when that level
	/// bleeds.
	/// </summary>
	public override string FillInTheBlanks (string description, int index) {
		if (this.bleedingTurns[index] > 0) {
			return string.Format(
				description, this.range[index], this.damage[index].AsString(), this.bleedingTurns[index]
			);
		}
		return string.Format(
				description, this.range[index], this.damage[index].AsString()
		);
	}
}
