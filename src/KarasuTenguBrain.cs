/*
 * Chooses fight actions from kazekiri, smokescreen, blind spot and synchro strike in that order,
 * resting throughout while a synchro strike is charging. The search and wandering handlers remove
 * that charging effect, so leaving the fight cancels the charge. Blind spot and synchro strike are
 * only chosen when a tile next to the target is free for the actor.
 */
using UnityEngine;

public class KarasuTenguBrain : MonsterBrain
{
	public override IAction GetInFightAction(Actor target)
	{
		Level level = actor.game.level;
		Vector3 position = actor.transform.position;
		Vector3 targetPosition = target.transform.position;
		
		float distance = Vector3.Distance(position, targetPosition);
		
		bool chargingSynchroStrike = activeEffects.UnderEffect(StatusEffectIndex.SYNCHRO_STRIKE_CHARGING);
		
		// While charging, the actor does nothing else in a fight.
		if (chargingSynchroStrike)
			return RestAction.defaultRest;
		
		KazekiriAnimated kazekiri = (KazekiriAnimated) actionPool.GetAction(AbilityIndex.KAZEKIRI);

		if (kazekiri.CanPerform(actor) && kazekiri.IsValidTarget(actor, target))
		{
			kazekiri.Init(TargetingPart.NOT_NEEDED);
			
			return kazekiri;
		}

		SmokescreenAnimated smokescreen = (SmokescreenAnimated) actionPool.GetAction(AbilityIndex.SMOKESCREEN);

		if (distance < 2f && smokescreen.CanPerform(actor))
		{
			EffectPile effect = level.EffectsAt(position);

			// Smokescreen is used only if the actor's own tile has no smoke cloud yet, which
			// avoids recasting it in place.
			if (effect == null || !effect.Contains(EffectIndex.SMOKE_CLOUD))
			{
				smokescreen.Init(TargetingPart.NOT_NEEDED);

				return smokescreen;
			}
		}

		BlindSpotAnimated blindSpot = (BlindSpotAnimated)actionPool.GetAction(AbilityIndex.BLIND_SPOT);
			
		// The reach is the range for the ability's level plus one; for example, a range of 3
		// allows any distance below 4, which includes diagonals.
		if (blindSpot.CanPerform(actor) && distance < blindSpot.range[blindSpot.ability.level] + 1)
		{
			// The tile behind the target, opposite the way it faces: facing right gives x - 1.
			Vector3 posBehind = targetPosition + (target.facingRight ? new Vector3(-1, 0) : new Vector3(1, 0));

			if (actor.CanOccupy(posBehind))
			{
				Actor other = level.ActorAt(posBehind);
					
				// The tile counts as free when it is empty or holds this actor itself.
				if (other == null || other == actor)
				{
					blindSpot.Init(TargetingPart.NOT_NEEDED);
						
					return blindSpot;
				}
			}
		}
		
		SynchroStrikeAnimated synchroStrike = (SynchroStrikeAnimated)actionPool.GetAction(AbilityIndex.SYNCHRO_STRIKE);
		
		if (distance >= 3f && synchroStrike.CanPerform(actor))
		{
			// Synchro strike is used from 3 tiles or more if any neighbour of the target in
			// SquareGrid.DIRS is free; the first free one is enough, and no tile is passed to
			// Init.
			foreach(Vec2d dir in SquareGrid.DIRS)
			{
				Vector3 posBehind = new Vector3(dir.x, dir.y, 0) + target.transform.position;
				
				if (actor.CanOccupy(posBehind))
				{
					Actor other = level.ActorAt(posBehind);
					
					if (other == null || other == actor)
					{
						synchroStrike.Init(TargetingPart.NOT_NEEDED);
						
						return synchroStrike;
					}
				}
			}
		}
		
		return null;
	}
	
	public override IAction GetInSearchAction()
	{
		if (activeEffects.UnderEffect(StatusEffectIndex.SYNCHRO_STRIKE_CHARGING))
		{
			activeEffects.RemoveStatusEffect(StatusEffectIndex.SYNCHRO_STRIKE_CHARGING);
			activeEffects.UpdateEffects();
			
			return null;
		}
		
		return null;
	}
	
	public override IAction GetWanderingAction()
	{
		if (activeEffects.UnderEffect(StatusEffectIndex.SYNCHRO_STRIKE_CHARGING))
		{
			activeEffects.RemoveStatusEffect(StatusEffectIndex.SYNCHRO_STRIKE_CHARGING);
			activeEffects.UpdateEffects();
			
			return null;
		}

		return null;
	}
}
