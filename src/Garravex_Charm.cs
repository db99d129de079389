/*
 * Charm puts the Charmed status on an adjacent actor, and CharmAnimated builds it for the current
 * level and runs direction targeting through a TargetingPart. Selection only accepts an occupied
 * tile, and the tile is checked again when the action is performed.
 */
using System.Collections.Generic;
using UnityEngine;

public class Charm : GarravexAction {

	public Vector2 placement;
	private int count;

	public Charm(int count, float duration)
	{
		this.count = count;
		this.duration = duration;
	}

	public override ActionResult OnPerform()
	{
		Level level = actor.game.level;
		Actor victim = level.ActorAt(placement);
		// Fails when the tile is empty at perform time, even though selection required an
		// occupant.
		if (victim == null)
			return Fail();
		
		// An already charmed victim gets a log entry instead of a second Charmed effect, and the
		// action still succeeds.
		if (victim.GetComponent<ActiveEffects>().UnderEffect(StatusEffectIndex.CHARMED)) {
			EventManager.TriggerEvent("log", new Dictionary<string, object>{
				{"message", LocalizationManager.instance.GetLocalizedValue("no_charm_charmed")},
				{"_subject", victim.GetName()},
				{"isPlayer", victim.brain.IsPlayer()}
			});
		}
		else {
			Charmed charmed = (Charmed)StatusEffectIndex.MakeStatusEffect(StatusEffectIndex.CHARMED);
			// The caster becomes the effect's source, with count from the current level.
			charmed.Init(actor, count);
			victim.GetComponent<ActiveEffects>().AddStatusEffect(charmed);
		}
		return Succeed();
	}
}

public class CharmAnimated : AbilityAction, TargetingAction {
	private const string CLIP_NAME = "Charm";

	public int[] count;

	protected override void Awake()
	{
		base.Awake();

		targetingPart = new TargetingPart(this, animationTrigger);
	}
	public override void Init(params object[] args)
	{
		action = new Charm(count[ability.level], FindActionDuration(CLIP_NAME));

		if (args != null)
			targetingPart.SetAction(action, (int)args[0]);
		else
			targetingPart.SetAction(action);
	}
	public Dictionary<string, object> CreateTargetingEvent(List<IAction> actions, GameResult gameResult)
	{
		Actor actor = action.actor;
		Vector3 worldPos = actor.transform.position;
		int x = (int)worldPos.x;
		int y = (int)worldPos.y;
		// The world position is truncated to whole tiles, so (2.9, 4.1) gives shooter (2, 4).
		Vector2 pos = new Vector2(x, y);
		return new Dictionary<string, object>
		{
			{ "shooter", pos },
			{ "dir", targetingPart.DirectionToClosestTarget(actor) },
			{ "range", 1 },
			{ "mode", Targeting.DIRECTION_AIM },
			{ "level", actor.game.level }
		};
	}
	public bool OnTargetSelected(Dictionary<string, object> args)
	{
		object o;
		if (args != null &&	args.TryGetValue("trajectory", out o)) {
			targetingPart.trajectory = (Vector2[])o;
			var target = targetingPart.trajectory[0];
			// Tiles with no actor are refused, so placement keeps its previous value and false is
			// returned.
			if (action.actor.game.level.ActorAt(target) != null) {
				((Charm)action).placement = target;
				return true;
			}
		}
		return false;
	}

	public void OnTargetConfirmed(List<IAction> actions, GameResult gameResult)
	{
		action.actor.OnFacingDirectionChanged(targetingPart.trajectory[0].x - action.actor.transform.position.x);
		gameResult.blockingTime = action.duration;
	}

	public override ActionResult Perform(List<IAction> actions, GameResult gameResult)
	{
		return targetingPart.Perform(actions, gameResult);
	}

	public override string FillInTheBlanks(string description, int index)
	{
		// {0} is the count for the given level.
		return string.Format(description, count[index]);
	}
}
