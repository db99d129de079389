/*
 * Chooses this monster's fight action by trying four abilities in a fixed priority order and
 * returning the first one whose conditions hold. Each ability is taken from the shared action
 * pool, checked with CanPerform and the situational tests, then initialised before it is returned;
 * null means no ability fits this turn.
 */
using UnityEngine;

public class HanyaBrain : MonsterBrain
{
	public override IAction GetInFightAction(Actor target)
	{
		float distance = Vector3.Distance(actor.transform.position, target.transform.position);

		SpiritShurikenAnimated spiritShuriken = (SpiritShurikenAnimated) actionPool.GetAction(AbilityIndex.SPIRIT_SHURIKEN);

		// The shuriken needs a target more than one tile away and a clear shooting line within the
		// actor's field of view, so an adjacent target falls through to the later checks.
		if (spiritShuriken.CanPerform(actor) && distance > 1f && Brezenham.CanMakeShootingLine(actor.transform.position, target.transform.position, actor.fov.size, actor.game.level))
		{
			spiritShuriken.Init(TargetingPart.NOT_NEEDED);

			return spiritShuriken;
		}
		
		IronMaidenAnimated ironMaiden = (IronMaidenAnimated) actionPool.GetAction(AbilityIndex.IRON_MAIDEN);
		
		// Iron Maiden is used only when the actor has lost any HP and is not already under its
		// effect, so it is never stacked.
		if (ironMaiden.CanPerform(actor) && actor.stats.hp.currentValue < actor.stats.hp.maximumValue && !activeEffects.UnderEffect(StatusEffectIndex.IRON_MAIDEN))
		{
			ironMaiden.Init();
			
			return ironMaiden;
		}
		
		SyphonSpiritAnimated syphonSpirit = (SyphonSpiritAnimated)actionPool.GetAction(AbilityIndex.SYPHON_SPIRIT);
		
		// Syphon needs an adjacent target holding more than 1 spirit, and own spirit below half of
		// maximum under integer division; with maximum 9 the bar is 4, so a current value of 3
		// qualifies.
		if (syphonSpirit.CanPerform(actor)
			&& distance == 1
			&& actor.stats.sp.currentValue < (actor.stats.sp.maximumValue / 2)
			&& target.stats.sp.currentValue > 1)
		{
			syphonSpirit.Init(TargetingPart.NOT_NEEDED);
			
			return syphonSpirit;
		}
		
		ShinigamiMaskAnimated shinigamiMask = (ShinigamiMaskAnimated) actionPool.GetAction(AbilityIndex.SHINIGAMI_MASK);
		
		if (shinigamiMask.CanPerform(actor) && actor.stats.hp.currentValue < (actor.stats.hp.maximumValue / 2) && !activeEffects.UnderEffect(StatusEffectIndex.SHINIGAMI_MASK))
		{
			shinigamiMask.Init();
			
			return shinigamiMask;
		}
		
		return null;
	}
}
