/*
 * In a fight, this brain tries charm, then web, then poison, each gated by the target's immunities
 * and current effects. While wandering, it sometimes spins a web, or uses the enchanted thread
 * when a spiderweb effect lies in a direction found through targetingPart. The TargetingPart built
 * in Awake is kept and reused for those direction lookups.
 */
using UnityEngine;

public class JorougumoBrain : MonsterBrain
{
	private TargetingPart targetingPart;

	protected override void Awake()
	{
		base.Awake();

		// Created with null arguments; it is only used for InDirectionOfAnEffect queries.
		targetingPart = new TargetingPart(null, null);
	}

	public override IAction GetInFightAction(Actor target)
	{
		float distance = Vector3.Distance(actor.transform.position, target.transform.position);
		targetActiveEffects = target.GetComponent<ActiveEffects>();

		CharmAnimated charm = (CharmAnimated) actionPool.GetAction(AbilityIndex.CHARM);

		// Charm needs an adjacent target that is not the player and not already charmed.
		if (!targetActiveEffects.isImmuneToEverything && distance == 1 && !target.brain.IsPlayer() && charm.CanPerform(actor) && !targetActiveEffects.UnderEffect(StatusEffectIndex.CHARMED))
		{
			charm.Init(TargetingPart.NOT_NEEDED);

			return charm;
		}

		SpinWebAnimated spinWeb = (SpinWebAnimated) actionPool.GetAction(AbilityIndex.SPIN_WEB);

		// The web is skipped for web-immune or already immobilized targets; the ability's own
		// IsValidTarget decides whether it can reach.
		if (!target.status.isImmuneToSpiderWeb && !targetActiveEffects.isImmuneToEverything && !targetActiveEffects.UnderEffect(StatusEffectIndex.IMMOBILIZED) && spinWeb.CanPerform(actor) && spinWeb.IsValidTarget(actor, target))
		{
			spinWeb.Init(TargetingPart.NOT_NEEDED);
				
			return spinWeb;
		}
		
		PoisonKissAnimated poisonKiss = (PoisonKissAnimated) actionPool.GetAction(AbilityIndex.POISON_KISS);

		// Poison needs an adjacent target that is not already poisoned.
		if (distance == 1 && !targetActiveEffects.isImmuneToEverything && !targetActiveEffects.UnderEffect(StatusEffectIndex.POISONED) && poisonKiss.CanPerform(actor))
		{
			poisonKiss.Init(TargetingPart.NOT_NEEDED);
			
			return poisonKiss;
		}

		return null;
	}

	public override IAction GetWanderingAction()
	{
		// A 1% chance per wandering turn.
		if (Random.value < 0.01f)
		{
			SpinWebAnimated spinWeb = (SpinWebAnimated) actionPool.GetAction(AbilityIndex.SPIN_WEB);

			if (spinWeb.CanPerform(actor))
			{
				spinWeb.Init(TargetingPart.NOT_NEEDED);

				return spinWeb;
			}
		}

		EnchantedThreadAnimated enchantedThread = (EnchantedThreadAnimated) actionPool.GetAction(AbilityIndex.ENCHANTED_THREAD);

		if (enchantedThread.CanPerform(actor))
		{
			Vector3 spiderPosition = targetingPart.InDirectionOfAnEffect(actor, EffectIndex.SPIDERWEB);

			// A zero vector means no spiderweb was found in any direction, so no wandering action
			// is taken.
			if (spiderPosition == Vector3.zero)
				return null;

			// The returned direction is added to the actor's position to get the tile, which is
			// then checked to confirm a spiderweb is really there before the thread is used.
			Vector3 pos = actor.transform.position + spiderPosition;

			EffectPile effect = actor.game.level.EffectsAt(pos);

			if (effect != null && effect.Contains(EffectIndex.SPIDERWEB))
			{
				enchantedThread.Init(TargetingPart.NOT_NEEDED);

				return enchantedThread;
			}
		}

		return null;
	}
}
