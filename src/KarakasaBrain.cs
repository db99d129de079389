/*
 * An umbrella creature's brain: while umbrellized it only rests, dropping the form in a fight once
 * the target comes within 2 tiles. Otherwise it fights with taste, glide and kaiten in that order.
 * When wandering or starting an ambush, it takes umbrella shape whenever it can.
 */
using UnityEngine;

public class KarakasaBrain : MonsterBrain
{
	public override IAction GetInFightAction(Actor target)
	{
		float distance = Vector3.Distance(actor.transform.position, target.transform.position);
		
		if (activeEffects.UnderEffect(StatusEffectIndex.UMBRELLIZED))
		{
			// The form is dropped but the actor still rests this turn, so attacks start on the
			// next call.
			if (distance < 2)
			{
				activeEffects.RemoveStatusEffect(StatusEffectIndex.UMBRELLIZED);
				activeEffects.UpdateEffects();
			}

			return RestAction.defaultRest;
		}
		
		targetActiveEffects = target.GetComponent<ActiveEffects>();
		
		TasteAnimated taste = (TasteAnimated) actionPool.GetAction(AbilityIndex.TASTE);
		
		// Taste needs an adjacent target that is not already paralyzed and not immune to
		// everything.
		if (distance == 1 && !targetActiveEffects.isImmuneToEverything && taste.CanPerform(actor) && !targetActiveEffects.UnderEffect(StatusEffectIndex.PARALYZED))
		{
			taste.Init(TargetingPart.NOT_NEEDED);
			
			return taste;
		}
		
		GlideAnimated glide = (GlideAnimated) actionPool.GetAction(AbilityIndex.GLIDE);
		
		if (glide.CanPerform(actor) && glide.IsValidTarget(actor, target))
		{
			glide.Init(TargetingPart.NOT_NEEDED);
			
			return glide;
		}
		
		KaitenAnimated kaiten = (KaitenAnimated) actionPool.GetAction(AbilityIndex.KAITEN);
		
		// Kaiten is used under 2 tiles, which includes diagonal neighbours at about 1.41, with the
		// same paralysis and immunity gates as taste.
		if (distance < 2f && !targetActiveEffects.isImmuneToEverything && kaiten.CanPerform(actor) && !targetActiveEffects.UnderEffect(StatusEffectIndex.PARALYZED))
		{
			kaiten.Init(TargetingPart.NOT_NEEDED);
			
			return kaiten;
		}
		
		return null;
	}
	
	public override IAction GetWanderingAction()
	{
		if (activeEffects.UnderEffect(StatusEffectIndex.UMBRELLIZED))
			return RestAction.defaultRest;
		
		UmbrellaShapeAnimated umbrellaShape = (UmbrellaShapeAnimated) actionPool.GetAction(AbilityIndex.UMBRELLA_SHAPE);
		
		if (umbrellaShape.CanPerform(actor))
		{
			umbrellaShape.Init(null);
			
			return umbrellaShape;
		}
		
		return null;
	}
	
	public override IAction GetInSearchAction()
	{
		if (activeEffects.UnderEffect(StatusEffectIndex.UMBRELLIZED))
			return RestAction.defaultRest;
		
		return null;
	}
	
	/// <summary>
	/// Same as wandering, but without the umbrellized check.
	/// </summary>
	public override IAction GetBeginAmbushAction()
	{
		UmbrellaShapeAnimated umbrellaShape = (UmbrellaShapeAnimated) actionPool.GetAction(AbilityIndex.UMBRELLA_SHAPE);
		
		if (umbrellaShape.CanPerform(actor))
		{
			umbrellaShape.Init(null);
			
			return umbrellaShape;
		}
		
		return null;
	}
}
