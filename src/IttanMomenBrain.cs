/*
 * Chooses a fight action from three bindings and a warp, tried in priority order, returning the
 * first usable one or null.
 */
using UnityEngine;

public class IttanMomenBrain : MonsterBrain
{
	public override IAction GetInFightAction(Actor target)
	{
		float distance = Vector3.Distance(actor.transform.position, target.transform.position);
			
		// Re-read from the target on every call; each of the three bindings is skipped when the
		// target is immune to everything.
		targetActiveEffects = target.GetComponent<ActiveEffects>();

		UltimateBindingAnimated ultimateBinding = (UltimateBindingAnimated) actionPool.GetAction(AbilityIndex.ULTIMATE_BINDING);
		
		// The reach is effectRadius indexed by the ability's level, and the binding is only worth
		// casting while the target can still melee or use specials.
		if (!targetActiveEffects.isImmuneToEverything && ultimateBinding.CanPerform(actor) && distance <= ultimateBinding.effectRadius[ultimateBinding.ability.level])
		{
			if (target.status.canMelee || target.status.canSpecial)
			{
				ultimateBinding.Init(TargetingPart.NOT_NEEDED);
				
				return ultimateBinding;
			}
		}
		
		BindingOfSilenceAnimated bindingOfSilence = (BindingOfSilenceAnimated) actionPool.GetAction(AbilityIndex.BINDING_OF_SILENCE);
		
		// Silence is used at any distance, but only while the target can still use specials.
		if (!targetActiveEffects.isImmuneToEverything && bindingOfSilence.CanPerform(actor) && target.status.canSpecial)
		{
			bindingOfSilence.Init(TargetingPart.NOT_NEEDED);
			
			return bindingOfSilence;
		}
		
		BindingOfPeaceAnimated bindingOfPeace = (BindingOfPeaceAnimated) actionPool.GetAction(AbilityIndex.BINDING_OF_PEACE);
		
		// Peace needs an adjacent target that can still melee.
		if (!targetActiveEffects.isImmuneToEverything && bindingOfPeace.CanPerform(actor) && distance == 1 && target.status.canMelee)
		{
			bindingOfPeace.Init(TargetingPart.NOT_NEEDED);
			
			return bindingOfPeace;
		}
		
		WarpAnimated warp = (WarpAnimated) actionPool.GetAction(AbilityIndex.WARP);
		
		// Half the time, warps when the target is more than 3 tiles away; otherwise nothing is
		// chosen.
		if (warp.CanPerform(actor) && distance > 3f && Random.value < 0.5f)
		{
			warp.Init(TargetingPart.NOT_NEEDED);
			
			return warp;
		}

		return null;
	}
}
