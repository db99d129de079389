using UnityEngine;

/// <summary>
/// Boss brain: each hook returns the first special action whose checks pass, or null so the current
/// state falls back to its default behaviour.
/// </summary>
public class ChouchinObakeBrain : MonsterBrain
{
	/// <summary>
	/// Checks run in priority order: lantern-bound rest, self destruct, spit flames, illuminate;
	/// the first match wins.
	/// </summary>
	public override IAction GetInFightAction(Actor target)
	{
		float distance = Vector3.Distance(actor.transform.position, target.transform.position);

		//if actor is under the LATERNIZED status, you cannot do anything but rest! If the distance to Obake is lower than two, the actor counters the status effect
		if (activeEffects.UnderEffect(StatusEffectIndex.LATERNIZED))
		{
			// Being within 2 units of the target breaks the status, but this turn is still spent
			// resting.
			if (distance < 2.0f) {
				activeEffects.RemoveStatusEffect(StatusEffectIndex.LATERNIZED);
				// Updating right away means the next call no longer sees the status.
				activeEffects.UpdateEffects();
			}

			return RestAction.defaultRest;
		}

		//if brain has self destruct, hp is below half and the distance to target is below the defined damage radius, then self destruct!
		SelfDestructionAnimated nuke = (SelfDestructionAnimated)(actionPool.GetAction((int)ActionIndex.AI_SELFDESTRUCTIONACTION));
		// Integer halving: with 9 max hp the threshold is 4, so self destruct needs hp 3 or lower.
		// The reach comes from the radius table at the ability's level.
		if (nuke.CanPerform(actor) && actor.stats.hp.currentValue < actor.stats.hp.maximumValue / 2 && distance <= nuke.damageRadius[nuke.ability.level]) {
			nuke.Init(new object[1] { TargetingPart.NOT_NEEDED });
			return nuke;
		}

		//if brain has spit flames, use on targeted Actor
		SpitFlamesAnimated spit = (SpitFlamesAnimated)(actionPool.GetAction((int)ActionIndex.AI_SPITFLAMESACTION));
		if (spit.CanPerform(actor) && spit.IsValidTarget(actor, target)) {
			spit.Init(new object[1] { TargetingPart.NOT_NEEDED });
			return spit;
		}

		//if brain has illuminate and target is not immune to everything, then illuminate
		IlluminateAnimated illuminate = (IlluminateAnimated)(actionPool.GetAction((int)ActionIndex.AI_ILLUMINATEACTION));
		// Cached on the brain field so the immunity and blindness checks read the target's
		// effects.
		targetActiveEffects = target.GetComponent<ActiveEffects>();
		// Already blinded targets are skipped so illuminate is not spent again on them.
		if (illuminate.CanPerform(actor) && distance <= illuminate.effectRadius[illuminate.ability.level] && !targetActiveEffects.isImmuneToEverything && !targetActiveEffects.UnderEffect(StatusEffectIndex.BLINDED)) {
			illuminate.Init(new object[1] { TargetingPart.NOT_NEEDED });
			return illuminate;
		}

		return null;
	}

	/// <summary>
	/// While wandering the brain turns into a lantern whenever it can; null lets normal wandering
	/// go on.
	/// </summary>
	public override IAction GetWanderingAction()
	{
		//if actor is under the LATERNIZED status, you cannot do anything but rest!
		if (activeEffects.UnderEffect(StatusEffectIndex.LATERNIZED))
		{
			return RestAction.defaultRest;
		}

		//if brain has lantern shape, then create a lantern!
		LanternShapeAnimated lanternShape = (LanternShapeAnimated)(actionPool.GetAction((int)ActionIndex.AI_LANTERNSHAPEACTION));
		if (lanternShape.CanPerform(actor)) {
			lanternShape.Init(null);
			return lanternShape;
		}

		return null;
	}

	public override IAction GetInSearchAction()
	{
		//if actor is under the LATERNIZED status, you cannot do anything but rest!
		if (activeEffects.UnderEffect(StatusEffectIndex.LATERNIZED))
		{
			return RestAction.defaultRest;
		}

		return null;
	}

	/// <summary>
	/// Ambush begins in lantern shape when possible; Ambush.Init performs it at once.
	/// </summary>
	public override IAction GetBeginAmbushAction()
	{
		//if brain has lantern shape, then create a lantern!
		LanternShapeAnimated lanternShape = (LanternShapeAnimated)(actionPool.GetAction((int)ActionIndex.AI_LANTERNSHAPEACTION));
		if (lanternShape.CanPerform(actor)) {
			lanternShape.Init(null);
			return lanternShape;
		}

		return null;
	}
}
