/*
 * SyphonSpirit drains spirit points from an adjacent actor into the caster and deals a dice roll
 * of damage when anything is drained. SyphonSpiritAnimated builds it for the current level and
 * handles direction targeting. At max level the action raises both amounts by the caster's ability
 * scaling number before resolving.
 */
using System.Collections.Generic;
using UnityEngine;

public class SyphonSpirit : GarravexAction {

	public Vector2 placement;

	private int spiritEnergy;
	private Dice damage;
	private bool scales;
	
	public SyphonSpirit(int spiritEnergy, Dice damage, bool scales, float duration)
	{
		this.spiritEnergy = spiritEnergy;
		this.damage = damage;
		this.scales = scales;
		this.duration = duration;
	}

	public override ActionResult OnPerform()
	{
		Level level = actor.game.level;
		// Scaling replaces damage with a new Dice built from it, then adds the scaling number to
		// both its shift and spiritEnergy; an extra of 2 turns 4 energy into 6.
		if (scales) {
			damage = new Dice(damage);
			int extra = actor.characterProgression.AbilityScalingNumber();
			damage.shift += extra;
			spiritEnergy += extra;
		}
				
		Actor victim = level.ActorAt(placement);
		if (victim != null) {
			// The drain is capped by what the victim has: 5 energy against a victim holding 3
			// moves 3, leaving the victim at 0.
			int syphonedEnergy = Mathf.Min(spiritEnergy, victim.stats.sp.currentValue);
			if (syphonedEnergy > 0) {
				// Damage is dealt only when at least one point is drained, before the points move
				// across.
				victim.TakeDamage(this, actor, damage.Roll(), Attack.DamageType.Other);
				victim.stats.sp.Change(-syphonedEnergy);
				actor.stats.sp.Change(syphonedEnergy);
				EventManager.TriggerEvent("log", new Dictionary<string, object>{
					{"message", LocalizationManager.instance.GetLocalizedValue("syphon_spirit_success")},
					{"_subject", actor.GetName()},
					{"_object", victim.GetName()},
					{"isPlayer", actor.brain.IsPlayer()}
				});
			}
			else {
				// A victim with no spirit points only produces a fail log.
				EventManager.TriggerEvent("log", new Dictionary<string, object>{
					{"message", LocalizationManager.instance.GetLocalizedValue("syphon_spirit_fail")},
					{"_subject", victim.GetName()},
					{"isPlayer", victim.brain.IsPlayer()}
				});
			}
		}
		// An empty tile logs nothing and still succeeds.
		return Succeed();
	}
}

public class SyphonSpiritAnimated : AbilityAction, TargetingAction {
	private const string CLIP_NAME = "SyphonEnergy";

	public int[] spiritEnergy;
	public Dice[] damage;

	protected override void Awake()
	{
		base.Awake();

		targetingPart = new TargetingPart(this, animationTrigger);
	}
	public override void Init(params object[] args)
	{
		// Scaling is on only when ability.level equals Ability.MAX_LEVEL.
		action = new SyphonSpirit(spiritEnergy[ability.level], damage[ability.level], ability.level == Ability.MAX_LEVEL, FindActionDuration(CLIP_NAME));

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
		return new Dictionary<string, object>
		{
			{ "shooter", new Vector2(x, y) },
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
			((SyphonSpirit)action).placement = targetingPart.trajectory[0];
			return true;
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
		// {0} is the energy amount and {1} the damage dice text.
		return string.Format(description, spiritEnergy[index], damage[index].AsString());
	}
}
