using System.Collections.Generic;

/// <summary>
/// Action of an ability object, which sits under the actor with its Ability. A locked ability,
/// one on cooldown or one the actor cannot pay for is refused; a use spends the costs of the
/// ability's level and starts its cooldown.
/// </summary>
public abstract class AbilityAction : AnimatedAction {
	public Ability ability;

	protected TargetingPart targetingPart;

	/// <summary>
	/// The trigger is the pool slot's "AbilityN"; the pool sets it again once it knows the slot.
	/// </summary>
	protected virtual void Awake () {
		ability = GetComponent<Ability>();
		animationTrigger = "Ability" + actionIndex;
	}

	public bool CanPerform (Actor actor) {
		int level = ability.level;
		if (level < 0 || ability.activeCooldown > 0 || actor.stats.hp.currentValue <= ability.hpCost[level]) {
			return false;
		}

		bool isPlayer = actor.brain.IsPlayer();
		if (actor.stats.sp.currentValue < ability.cost[level]) {
			if (isPlayer) {
				EventManager.TriggerEvent("log", new Dictionary<string, object>() { { "message", LocalizationManager.instance.GetLocalizedValue("not_enough_sp") } });
			}
			return false;
		}
		return OnCanPerform(isPlayer, actor);
	}

	protected virtual bool OnCanPerform (bool isPlayer, Actor actor) {
		return true;
	}

	public void SetTrigger (string trigger) {
		animationTrigger = trigger;
		if (targetingPart != null) {
			targetingPart.SetAnimationTrigger(trigger);
		}
	}

	/// <summary>
	/// Fills the placeholders of a level's description; index is the level.
	/// </summary>
	public virtual string FillInTheBlanks (string description, int index) {
		return description;
	}

	public virtual void Copy (AbilityAction other) {
		ability.level = other.ability.level;
	}

	/// <summary>
	/// Keys start with the trigger, which is unique in the actor's pool.
	/// </summary>
	public virtual void Save (Dictionary<string, object> dict) {
		dict.Add(animationTrigger + "_level", ability.level);
		dict.Add(animationTrigger + "_cooldown", ability.activeCooldown);
	}

	public virtual void Load (Dictionary<string, object> dict) {
		ability.level = (int)dict[animationTrigger + "_level"];
		ability.activeCooldown = (int)dict[animationTrigger + "_cooldown"];
	}

	public override ActionResult Perform (List<IAction> actions, GameResult gameResult) {
		if (!CanPerform(action.actor)) {
			return action.Fail();
		}
		return base.Perform(actions, gameResult);
	}

	/// <summary>
	/// Every use ends here, aimed or not, so the costs are paid here, before the effect.
	/// </summary>
	public override void OnDelayedPerform () {
		int level = ability.level;
		ability.activeCooldown = ability.cooldown[level];
		action.actor.stats.hp.Change(-ability.hpCost[level]);
		action.actor.stats.sp.Change(-ability.cost[level]);
		base.OnDelayedPerform();
	}
}
