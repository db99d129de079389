/*
 * Chooses fight actions for a fox creature that can shield itself in a bubble. While bubbled it
 * only rests, and it leaves the bubble once its tile is not harmful and its HP is at least half.
 * The same bubble check is repeated in the search and wandering handlers. Outside the bubble it
 * tries railgun, bullet, recharge and bubble in that order.
 */
using UnityEngine;

public class KitsuneBrain : MonsterBrain
{
	public override IAction GetInFightAction(Actor target)
	{
		int currentSpiritPower = actor.stats.sp.currentValue;

		float distance = Vector3.Distance(actor.transform.position, target.transform.position);
		
		Vector3 d = actor.transform.position - target.transform.position;
		// True when the actor and target share a row or column; the railgun is only fired along a
		// straight line.
		bool sameAxis = d.x == 0 || d.y == 0;
		
		// Whether the actor's own tile is harmful; a harmful tile both keeps the bubble up and
		// triggers it.
		bool isFire = actor.game.level.IsHarmful(new Vec2d(actor.transform.position));

		if (activeEffects.UnderEffect(StatusEffectIndex.BUBBLED))
		{
			if (!isFire && actor.stats.hp.currentValue >= actor.stats.hp.maximumValue / 2)
			{
				// When the player can see the actor, the bubble is burst visibly and a 0.5 empty
				// action is spent; otherwise the effect is removed directly and null is returned.
				if (actor.visibility.playerVisible)
				{
					actor.GetComponentInChildren<BubbledUpEffect>().BurstBubble();

					return new EmptyAction(0.5f);
				}

				activeEffects.RemoveStatusEffect(StatusEffectIndex.BUBBLED);
				activeEffects.UpdateEffects();
				
				return null;
			}
			
			return RestAction.defaultRest;
		}
		
		AuraRailgunAnimated auraRailgun = (AuraRailgunAnimated) actionPool.GetAction(AbilityIndex.AURA_RAILGUN);

		// The railgun's reach is its range for the ability's level.
		if (auraRailgun.CanPerform(actor) && sameAxis && distance <= auraRailgun.range[auraRailgun.ability.level])
		{
			auraRailgun.Init(TargetingPart.NOT_NEEDED);
			
			return auraRailgun;
		}

		AuraBulletAnimated auraBullet = (AuraBulletAnimated) actionPool.GetAction(AbilityIndex.AURA_BULLET);

		// The bullet needs a target more than one tile away and a clear shooting line within the
		// actor's field of view.
		if (distance > 1f && auraBullet.CanPerform(actor) && Brezenham.CanMakeShootingLine(actor.transform.position, target.transform.position, actor.fov.size, actor.game.level))
		{
			auraBullet.Init(TargetingPart.NOT_NEEDED);

			return auraBullet;
		}

		RechargeAnimated recharge = (RechargeAnimated) actionPool.GetAction(AbilityIndex.RECHARGE);

		if (recharge.CanPerform(actor) && currentSpiritPower < (actor.stats.sp.maximumValue / 2))
		{
			recharge.Init();
				
			return recharge;
		}

		AuraBubbleAnimated auraBubble = (AuraBubbleAnimated) actionPool.GetAction(AbilityIndex.AURA_BUBBLE);

		if (auraBubble.CanPerform(actor))
		{
			// The bubble is raised below half HP or on a harmful tile; for example, with maximum
			// HP 15 the bar is 7, so a current value of 6 qualifies.
			if (actor.stats.hp.currentValue < (actor.stats.hp.maximumValue / 2) || isFire)
			{
				auraBubble.Init();

				return auraBubble;
			}
		}

		return null;
	}

	public override IAction GetInSearchAction()
	{
		// Same bubble exit rule as in the fight handler.
		if (activeEffects.UnderEffect(StatusEffectIndex.BUBBLED))
		{
			bool isFire = actor.game.level.IsHarmful(new Vec2d(actor.transform.position));
			
			if (!isFire && actor.stats.hp.currentValue >= actor.stats.hp.maximumValue / 2)
			{
				if (actor.visibility.playerVisible)
				{
					actor.GetComponentInChildren<BubbledUpEffect>().BurstBubble();

					return new EmptyAction(0.5f);
				}

				activeEffects.RemoveStatusEffect(StatusEffectIndex.BUBBLED);
				activeEffects.UpdateEffects();
				
				return null;
			}
			
			return RestAction.defaultRest;
		}

		return null;
	}

	public override IAction GetWanderingAction()
	{
		// Same bubble exit rule as in the fight handler.
		if (activeEffects.UnderEffect(StatusEffectIndex.BUBBLED))
		{
			bool isFire = actor.game.level.IsHarmful(new Vec2d(actor.transform.position));

			if (!isFire && actor.stats.hp.currentValue >= actor.stats.hp.maximumValue / 2)
			{
				if (actor.visibility.playerVisible)
				{
					actor.GetComponentInChildren<BubbledUpEffect>().BurstBubble();

					return new EmptyAction(0.5f);
				}

				activeEffects.RemoveStatusEffect(StatusEffectIndex.BUBBLED);
				activeEffects.UpdateEffects();
				
				return null;
			}
			
			return RestAction.defaultRest;
		}

		return null;
	}
}
