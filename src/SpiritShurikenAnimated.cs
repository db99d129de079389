/*
 * Builds a SpiritShuriken from per-level damage dice and to-hit tables, plus a flag that is true
 * only at Ability.MAX_LEVEL, and aims it along a line through a TargetingPart. Selection stores
 * the whole trajectory on the action, and confirmation sizes the blocking time to the path length.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpiritShurikenAnimated : AbilityAction, TargetingAction {
	private const string CLIP_NAME = "MagicDart";

	public GameObject dart;
	public Dice[] damage;
	public int[] toHit;

	protected override void Awake()
	{
		base.Awake();

		targetingPart = new TargetingPart(this, animationTrigger);
	}
	public override void Init(params object[] args)
	{
		action = new SpiritShuriken(dart, damage[ability.level], toHit[ability.level], ability.level == Ability.MAX_LEVEL, FindActionDuration(CLIP_NAME));

		if (args != null)
			targetingPart.SetAction(action, (int)args[0]);
		else
			targetingPart.SetAction(action);
	}
	public Dictionary<string, object> CreateTargetingEvent(List<IAction> actions, GameResult gameResult)
	{
		Actor actor = action.actor;
		Vector3 pos = actor.transform.position;
		int x = (int)pos.x;
		int y = (int)pos.y;

		var shooter = new Vector2(x, y);

		// The cursor starts on the first valid shooting target, or on the caster's own tile when
		// the list is empty.
		List<Vector2> targets = targetingPart.ValidShootingLineTargets(action.actor);
		Vector2 cursor = targets.Count == 0 ? shooter : targets[0];

		var dict = new Dictionary<string, object>();
		dict.Add("shooter", shooter);
		dict.Add("los", action.actor.fov);
		// Range equals the size of the caster's field of view.
		dict.Add("range", action.actor.fov.size);
		dict.Add("mode", Targeting.LINE_AIM);
		dict.Add("cursor", cursor);
		dict.Add("targets", targets);
		dict.Add("level", action.actor.game.level);
		dict.Add("reflective", false);
		dict.Add("shooting", true);
		return dict;
	}
	public bool OnTargetSelected(Dictionary<string, object> args)
	{
		object o;
		if (args != null &&	args.TryGetValue("trajectory", out o)) {
			targetingPart.trajectory = (Vector2[])o;
			// An empty trajectory is rejected, so the action's trajectory is never set to an empty
			// path here.
			if (targetingPart.trajectory.Length > 0) {
				((SpiritShuriken)action).trajectory = targetingPart.trajectory;
				return true;
			}
		}
		return false;
	}

	public void OnTargetConfirmed(List<IAction> actions, GameResult gameResult)
	{
		action.actor.OnFacingDirectionChanged(targetingPart.trajectory[0].x - action.actor.transform.position.x);
		// Blocking covers the clip, another 0.25, and the flight time per tile; a 4-tile path adds
		// 4 × FLYING_TIME.
		gameResult.blockingTime = action.duration + 0.25f + SpiritShuriken.FLYING_TIME * targetingPart.trajectory.Length;
	}

	public override ActionResult Perform(List<IAction> actions, GameResult gameResult)
	{
		return targetingPart.Perform(actions, gameResult);
	}
	public override string FillInTheBlanks(string description, int index)
	{
		// {0} is the damage dice text and {1} the to-hit value.
		return string.Format(description, damage[index].AsString(), toHit[index]);
	}
}
