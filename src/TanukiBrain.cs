/*
 * Picks monster actions for a grid game. TanukiBrain passes each of its four decision queries to a
 * SubBrain that YokaiIndex.MakeSubBrain builds from an integer index. Each SubBrain subclass
 * checks the HiddenAbility actions in action-pool slots 1 to 4 in a fixed priority order and
 * returns the first one whose conditions hold; otherwise it returns null or a rest. Only the index
 * is saved. Loading rebuilds the sub-brain with restored set, which skips the ability-unlock loop
 * that a fresh SetSubBrain runs. YukiOnnaBrain is a separate MonsterBrain that uses its pool
 * actions directly rather than through HiddenAbility wrappers.
 */
using System;
using System.Collections.Generic;

using Rewired;
using UnityEngine;

public class TanukiBrain : MonsterBrain 
{
	/// <summary>
	/// Appended to the inherited BRAIN_KEY, this forms the single dictionary key for the sub-brain
	/// index. Save and load must build the same string, or a loaded tanuki gets no sub-brain.
	/// </summary>
	private static string INDEX_KEY = "_index";
	
	/// <summary>
	/// Index handed to YokaiIndex.MakeSubBrain. It is the only sub-brain state that is persisted,
	/// so it alone decides which variant a reloaded game rebuilds.
	/// </summary>
	public int brainIndex;
	/// <summary>
	/// Assigned only by SetSubBrain. Every Get*Action override dereferences it, so SetSubBrain must
	/// run, directly or through LoadFromDictionary, before the brain is asked for any action.
	/// </summary>
	private SubBrain subBrain;
	
	/// <summary>
	/// This and the next three overrides delegate with no logic of their own. A variant that does
	/// not override a query falls back to the base MonsterBrain behaviour inherited by SubBrain.
	/// </summary>
	public override IAction GetInFightAction(Actor target)
	{
		return subBrain.GetInFightAction(target);
	}
	
	public override IAction GetWanderingAction()
	{
		return subBrain.GetWanderingAction();
	}
	
	public override IAction GetInSearchAction()
	{
		return subBrain.GetInSearchAction();
	}
	
	public override IAction GetBeginAmbushAction()
	{
		return subBrain.GetBeginAmbushAction();
	}
	
	public override void SaveToDictionary(Dictionary<string, object> dictionary)
	{
		base.SaveToDictionary(dictionary);
		// Dictionary.Add throws if the key already exists, so saving this brain twice into the
		// same dictionary raises an ArgumentException instead of overwriting the value.
		dictionary.Add(BRAIN_KEY + INDEX_KEY, brainIndex);
	}
	
	public override void LoadFromDictionary (Dictionary<string, object> dictionary)
	{
		base.LoadFromDictionary(dictionary);
		object obj;
		// When the key is absent, brainIndex keeps its current value and no sub-brain is built
		// here. The unboxing cast below needs the stored value to be a boxed int; any other type
		// throws InvalidCastException.
		if (dictionary.TryGetValue(BRAIN_KEY + INDEX_KEY, out obj))
		{
			brainIndex = (int) dictionary[BRAIN_KEY + INDEX_KEY];
			// Passing true skips the unlock loop in SetSubBrain, so a restored tanuki only gets
			// its sub-brain rebuilt and attached.
			SetSubBrain(brainIndex, true);
		}
	}

	/// <summary>
	/// Builds a new sub-brain for the index, parents it under this brain's transform and binds it
	/// to the same actor. For a fresh tanuki (restored false), it then unlocks each hidden ability.
	/// Ability i of the actor is paired with subBrain.abilities[i], so every ability needs a
	/// HiddenAbility component, and the sub-brain's abilities array must have at least as many
	/// entries as the actor's pool. Otherwise GetComponent yields null or the index goes out of
	/// range.
	/// </summary>
	public void SetSubBrain(int index, bool restored)
	{
		brainIndex = index;
		subBrain = YokaiIndex.MakeSubBrain(index);
		subBrain.transform.SetParent(transform);
		subBrain.SetActor(actor);
		if (!restored)
		{
			Ability[] abilities = actor.actionPool.GetAbilities();
			for (int i = 0; i < abilities.Length; i++)
			{
				HiddenAbility hiddenAbility = abilities[i].GetComponent<HiddenAbility>();
				// AbilityIndex.FindIndex turns the sub-brain's AnimatedAction at position i into
				// the index that UnlockAbility expects, so the order of the abilities array
				// decides which hidden action each pool ability becomes.
				hiddenAbility.UnlockAbility(AbilityIndex.FindIndex(subBrain.abilities[i]));
			}
		}
	}
}

public class ComboTanuki : SubBrain
{
	/// <summary>
	/// Priority order: Impale (slot 1), Glide (slot 2), Oni Strike (slot 3), Mass Exorcism (slot
	/// 4), else null. Distance is the Euclidean distance between positions, so on an integer grid
	/// distance == 1 holds only for orthogonal neighbours; a diagonal neighbour is about 1.41.
	/// </summary>
	public override IAction GetInFightAction(Actor target)
	{
		float distance = Vector3.Distance(actor.transform.position, target.transform.position);
		HiddenAbility ability = (HiddenAbility) actionPool.GetAction(1);
		ImpaleAnimated imp = (ImpaleAnimated) ability.GetHiddenAction();
		// Impale needs at least 2 tiles of separation, a valid target and a clear movement line no
		// longer than the range entry for the ability's current level. That level must therefore
		// be a valid index into imp.range.
		if (imp.CanPerform(actor) && distance >= 2 && imp.IsValidTarget(actor, target) && Brezenham.CanMakeMoveLine(actor.transform.position, target.transform.position, imp.range[ability.ability.level], actor.game.level))
		{
			ability.Init(TargetingPart.NOT_NEEDED);
			return ability;
		}

		ability = (HiddenAbility) actionPool.GetAction(2);
		GlideAnimated glide = (GlideAnimated) ability.GetHiddenAction();
		if (glide.CanPerform(actor) && glide.IsValidTarget(actor, target))
		{
			ability.Init(TargetingPart.NOT_NEEDED);
			return ability;
		}

		ability = (HiddenAbility) actionPool.GetAction(3);
		OniStrikeAnimated strike = (OniStrikeAnimated) ability.GetHiddenAction();
		// Exact equality on the float distance restricts the strike to the four orthogonal
		// neighbours.
		if (strike.CanPerform(actor) && distance == 1)
		{
			ability.Init(TargetingPart.NOT_NEEDED);
			return ability;
		}

		ability = (HiddenAbility) actionPool.GetAction(4);
		MassExorcismAnimated massExorcism = (MassExorcismAnimated) ability.GetHiddenAction();
		if (massExorcism.CanPerform(actor))
		{
			// Fires when the target is close or already low. For example, if purgeLimit at the
			// current level were 10, a target 6 tiles away with 8 hp qualifies, but one with 12 hp
			// at that distance does not.
			if (distance < 3 || target.stats.hp.currentValue <= massExorcism.purgeLimit[ability.ability.level])
			{
				ability.Init();
				return ability;
			}
		}
		
		return null;
	}
}

public class CondemningTanuki : SubBrain
{
	/// <summary>
	/// Priority order: Curse (slot 1), Slash (slot 2), Torment (slot 3), Scream (slot 4). Each
	/// check mainly skips targets that are immune to everything or already carry the status the
	/// ability adds. targetActiveEffects is read through GetComponent, so the target must carry an
	/// ActiveEffects component.
	/// </summary>
	public override IAction GetInFightAction(Actor target)
	{
		float distance = Vector3.Distance(actor.transform.position, target.transform.position);
		targetActiveEffects = target.GetComponent<ActiveEffects>();

		HiddenAbility ability = (HiddenAbility) actionPool.GetAction(1);
		CurseAnimated curse = (CurseAnimated) ability.GetHiddenAction();
		if (curse.CanPerform(actor) && !targetActiveEffects.isImmuneToEverything && !targetActiveEffects.UnderEffect(StatusEffectIndex.CURSED))
		{
			ability.Init(TargetingPart.NOT_NEEDED);
			return ability;
		}

		ability = (HiddenAbility) actionPool.GetAction(2);
		SlashAnimated slash = (SlashAnimated) ability.GetHiddenAction();
		// Slash needs an orthogonal neighbour and a target that is not already bleeding. Because
		// of this, a bleeding target is skipped by both Slash and Torment.
		if (distance == 1 && slash.CanPerform(actor) && !targetActiveEffects.UnderEffect(StatusEffectIndex.BLEEDING))
		{
			ability.Init(TargetingPart.NOT_NEEDED);
			return ability;
		}

		ability = (HiddenAbility) actionPool.GetAction(3);
		TormentAnimated torment = (TormentAnimated) ability.GetHiddenAction();
		if (torment.CanPerform(actor) && !targetActiveEffects.isImmuneToEverything && !targetActiveEffects.UnderEffect(StatusEffectIndex.BLEEDING))
		{
			ability.Init();
			return ability;
		}

		ability = (HiddenAbility) actionPool.GetAction(4);
		ScreamAnimated scream = (ScreamAnimated) ability.GetHiddenAction();
		if (scream.CanPerform(actor) && !targetActiveEffects.isImmuneToEverything && !targetActiveEffects.UnderEffect(StatusEffectIndex.TERRIFIED))
		{
			ability.Init(null);
			return ability;
		}
		
		return null;
	}
}

public class DisablingTanuki : SubBrain
{
	/// <summary>
	/// Priority order: Translocate (slot 4) to move beside a distant target, then Hamstring (slot
	/// 1), Binding of Peace (slot 2) and Binding of Silence (slot 3). The hamstring and binding
	/// checks skip targets that already cannot move, melee or use specials.
	/// </summary>
	public override IAction GetInFightAction(Actor target)
	{
		Vector3 position = actor.transform.position;
		Vector3 targetPosition = target.transform.position;
		float distance = Vector3.Distance(position, targetPosition);
		HiddenAbility ability = (HiddenAbility) actionPool.GetAction(4);
		TranslocateAnimated translocate = (TranslocateAnimated) ability.GetHiddenAction();
		if (distance > 2 && translocate.CanPerform(actor))
		{
			// Starts at the tanuki's own position, so with no safe spots the distance test below
			// fails and the choice falls through to the melee checks.
			Vector3 spot = position;
			List<Vector3> safeSpots = PathFinder.FindSafeUnoccupiedSpace(actor.game.level, actor, targetPosition);
			if (safeSpots.Count > 0)
			{
				List<Vector3> closestSpots = new List<Vector3>();
				// The first safe spot's distance to the target is the reference. The loop keeps
				// the leading run of spots no farther than that and stops at the first farther
				// one; later spots are never considered even if closer. For example, with
				// distances 1, 1, 1.41, 1 only the first two are candidates.
				float estimatedDistance = Vector3.Distance(targetPosition, safeSpots[0]);
				
				foreach (Vector3 safeSpot in safeSpots)
				{
					if (Vector3.Distance(targetPosition, safeSpot) > estimatedDistance) break;
					closestSpots.Add(safeSpot);
				}
				
				// Random.Range with int arguments excludes the maximum, so the index always falls
				// within closestSpots.
				spot = closestSpots[UnityEngine.Random.Range(0, closestSpots.Count)];
			}
			
			// Rejects the own tile and orthogonal neighbours (distance 0 or 1) so a translocate
			// always moves at least a diagonal step (about 1.41).
			if (Vector3.Distance(position, spot) > 1)
			{
				ability.Init(TargetingPart.NOT_NEEDED, spot);
				return ability;
			}
		}

		ability = (HiddenAbility) actionPool.GetAction(1);
		HamstringAnimated hamstring = (HamstringAnimated) ability.GetHiddenAction();
		if (distance == 1 && target.status.canMove && hamstring.CanPerform(actor))
		{
			ability.Init(TargetingPart.NOT_NEEDED);
			return ability;
		}

		// Fetched only after the hamstring check, which reads target.status and not its effects.
		targetActiveEffects = target.GetComponent<ActiveEffects>();
		
		ability = (HiddenAbility) actionPool.GetAction(2);
		BindingOfPeaceAnimated bindingOfPeace = (BindingOfPeaceAnimated) ability.GetHiddenAction();
		if (distance == 1 && bindingOfPeace.CanPerform(actor) && !targetActiveEffects.isImmuneToEverything && target.status.canMelee)
		{
			ability.Init(TargetingPart.NOT_NEEDED);
			return ability;
		}

		ability = (HiddenAbility) actionPool.GetAction(3);
		BindingOfSilenceAnimated bindingOfSilence = (BindingOfSilenceAnimated) ability.GetHiddenAction();
		if (bindingOfSilence.CanPerform(actor) && !targetActiveEffects.isImmuneToEverything && target.status.canSpecial)
		{
			ability.Init(TargetingPart.NOT_NEEDED);
			return ability;
		}
		
		return null;
	}
}


public class FickleTanuki : SubBrain
{
	/// <summary>
	/// Priority order: Smokescreen (slot 1) when the target is adjacent, Translocate (slot 4) when
	/// it is far, and Warp (slot 2) on a coin flip when it is farther than 3. Otherwise null.
	/// </summary>
	public override IAction GetInFightAction(Actor target)
	{
		Vector3 position = actor.transform.position;
		Vector3 targetPosition = target.transform.position;
		float distance = Vector3.Distance(position, targetPosition);
		Level level = actor.game.level;
		HiddenAbility ability = (HiddenAbility) actionPool.GetAction(1);
		SmokescreenAnimated smokescreen = (SmokescreenAnimated) ability.GetHiddenAction();
		// Distance below 2 covers both orthogonal (1) and diagonal (about 1.41) neighbours.
		if (distance < 2 && smokescreen.CanPerform(actor))
		{
			EffectPile currentEffects = level.EffectsAt(position);
			// EffectsAt can give null for a tile with no effects. Casting is skipped when a smoke
			// cloud already covers the tanuki's own tile.
			if (currentEffects == null || !currentEffects.Contains(EffectIndex.SMOKE_CLOUD))
			{
				ability.Init(TargetingPart.NOT_NEEDED);
				return ability;
			}
		}
		
		ability = (HiddenAbility) actionPool.GetAction(4);
		TranslocateAnimated translocate = (TranslocateAnimated) ability.GetHiddenAction();
		if (distance > 2 && translocate.CanPerform(actor))
		{
			Vector3 spot = position;
			// Same nearest-safe-spot selection as in DisablingTanuki. Only spots tied with the
			// first one's distance to the target are candidates.
			List<Vector3> safeSpots = PathFinder.FindSafeUnoccupiedSpace(actor.game.level, actor, targetPosition);
			if (safeSpots.Count > 0)
			{
				List<Vector3> closestSpots = new List<Vector3>();
				float estimatedDistance = Vector3.Distance(targetPosition, safeSpots[0]);
				
				foreach (Vector3 safeSpot in safeSpots)
				{
					if (Vector3.Distance(targetPosition, safeSpot) > estimatedDistance) break;
					closestSpots.Add(safeSpot);
				}
				
				spot = closestSpots[UnityEngine.Random.Range(0, closestSpots.Count)];
			}
			
			if (Vector3.Distance(position, spot) > 1)
			{
				ability.Init(TargetingPart.NOT_NEEDED, spot);
				return ability;
			}
		}

		ability = (HiddenAbility) actionPool.GetAction(2);
		WarpAnimated warp = (WarpAnimated) ability.GetHiddenAction();
		// Random.value lies in [0, 1], so when the other conditions hold the warp is chosen about
		// half the time.
		if (warp.CanPerform(actor) && distance > 3 && UnityEngine.Random.value < 0.5f)
		{
			ability.Init(TargetingPart.NOT_NEEDED);
			return ability;
		}
		
		return null;
	}
	
	public override IAction GetWanderingAction()
	{
		// While Passwall is active the tanuki only rests, so it does not wander during the effect.
		if (activeEffects.UnderEffect(StatusEffectIndex.PASSWALL))
		{
			return RestAction.defaultRest;
		}
		// About one wandering turn in four tries Passwall. It is cast only when at least one tile
		// in SquareGrid.DIRS around the tanuki is a wall.
		if (UnityEngine.Random.value < 0.25f)
		{
			HiddenAbility ability = (HiddenAbility) actionPool.GetAction(3);
			PasswallAnimated passwall = (PasswallAnimated) ability.GetHiddenAction();
			if (passwall.CanPerform(actor))
			{
				Vec2d pos = new Vec2d(actor.transform.position);
				foreach (Vec2d dir in SquareGrid.DIRS)
				{
					// mapLayer is indexed row first ([y, x]). A tanuki on the map border would
					// index outside the layer unless the border is padded.
					if (actor.game.level.mapLayer[pos.y + dir.y, pos.x + dir.x].wall)
					{
						ability.Init(TargetingPart.NOT_NEEDED);
						return ability;
					}
				}
			}
		}
		return null;
	}
	
	public override IAction GetInSearchAction()
	{
		// Mirrors the wandering rule. Outside Passwall it returns null and leaves the choice to
		// the caller.
		if (activeEffects.UnderEffect(StatusEffectIndex.PASSWALL))
		{
			return RestAction.defaultRest;
		}
		return null;
	}
	
}

public class FieryTanuki : SubBrain
{
	public override IAction GetInFightAction(Actor target)
	{
		// Priority order: Self Destruction (slot 4), Spit Flames (slot 1), Breath Fire (slot 2),
		// Conjure Fire (slot 3).
		float distance = Vector3.Distance(actor.transform.position, target.transform.position);
		targetActiveEffects = target.GetComponent<ActiveEffects>();

		HiddenAbility ability = (HiddenAbility) actionPool.GetAction(4);
		SelfDestructionAnimated selfDestruction = (SelfDestructionAnimated) ability.GetHiddenAction();
		// Self Destruction needs hp below half of maximum and a target within the blast radius for
		// the current ability level.
		if (selfDestruction.CanPerform(actor) && actor.stats.hp.currentValue < actor.stats.hp.maximumValue / 2 && distance <= selfDestruction.damageRadius[ability.ability.level])
		{
			ability.Init(TargetingPart.NOT_NEEDED);
			return ability;
		}

		ability = (HiddenAbility) actionPool.GetAction(1);
		SpitFlamesAnimated spit = (SpitFlamesAnimated) ability.GetHiddenAction();
		if (spit.CanPerform(actor) && spit.IsValidTarget(actor, target))
		{
			ability.Init(TargetingPart.NOT_NEEDED);
			return ability;
		}

		ability = (HiddenAbility) actionPool.GetAction(2);
		BreathFireAnimated breath = (BreathFireAnimated) ability.GetHiddenAction();
		if (distance <= 3 && breath.CanPerform(actor))
		{
			Vector3 diff = target.transform.position - actor.transform.position;
			// Accepts any neighbour, because distance below 2 covers diagonals, and otherwise only
			// offsets that are not pure diagonals. For example, offset (2,1) at distance 2.24
			// passes, but (2,2) at distance 2.83 is refused.
			if (distance < 2 || Mathf.Abs(diff.x) != Mathf.Abs(diff.y))
			{
				ability.Init(TargetingPart.NOT_NEEDED);
				return ability;
			}
		}

		ability = (HiddenAbility) actionPool.GetAction(3);
		ConjureFireAnimated conjure = (ConjureFireAnimated) ability.GetHiddenAction();
		// Conjure Fire skips a target already on fire and needs a shooting line within the actor's
		// field-of-view size.
		if (conjure.CanPerform(actor) && !targetActiveEffects.UnderEffect(StatusEffectIndex.ON_FIRE) && Brezenham.CanMakeShootingLine(actor.transform.position, target.transform.position, actor.fov.size, actor.game.level))
		{
			ability.Init(TargetingPart.NOT_NEEDED);
			return ability;
		}

		return null;
	}
}
public class HunterTanuki : SubBrain
{
	/// <summary>
	/// Priority order: Fade (slot 1), Lifesteal (slot 4), Kazekiri (slot 2), Sprint (slot 3). Fade
	/// and Sprint apply only when the target is not adjacent. activeEffects here holds the tanuki's
	/// own effects, while targetActiveEffects holds the target's.
	/// </summary>
	public override IAction GetInFightAction(Actor target)
	{
		float distance = Vector3.Distance(actor.transform.position, target.transform.position);
		targetActiveEffects = target.GetComponent<ActiveEffects>();

		HiddenAbility ability = (HiddenAbility) actionPool.GetAction(1);
		FadeAnimated fade = (FadeAnimated) ability.GetHiddenAction();
		// Fade is not recast while the tanuki is already invisible or sprinting.
		if (distance > 1 && fade.CanPerform(actor) && !activeEffects.UnderEffect(StatusEffectIndex.INVISIBLE) && !activeEffects.UnderEffect(StatusEffectIndex.SPRINTING))
		{
			ability.Init(null);
			return ability;
		}

		ability = (HiddenAbility) actionPool.GetAction(4);
		LifestealAnimated lifestealSlash = (LifestealAnimated) ability.GetHiddenAction();
		if (distance == 1 && lifestealSlash.CanPerform(actor))
		{
			// Sprinting is removed and the effects updated during action selection, before the
			// attack runs. Choosing either attack ends the sprint immediately.
			if (activeEffects.UnderEffect(StatusEffectIndex.SPRINTING))
			{
				activeEffects.RemoveStatusEffect(StatusEffectIndex.SPRINTING);
				activeEffects.UpdateEffects();
			}
			ability.Init(TargetingPart.NOT_NEEDED);
			return ability;
		}

		ability = (HiddenAbility) actionPool.GetAction(2);
		KazekiriAnimated kazekiri = (KazekiriAnimated) ability.GetHiddenAction();
		if (kazekiri.CanPerform(actor) && kazekiri.IsValidTarget(actor, target))
		{
			if (activeEffects.UnderEffect(StatusEffectIndex.SPRINTING))
			{
				activeEffects.RemoveStatusEffect(StatusEffectIndex.SPRINTING);
				activeEffects.UpdateEffects();
			}
			ability.Init(TargetingPart.NOT_NEEDED);
			return ability;
		}

		ability = (HiddenAbility) actionPool.GetAction(3);
		SprintAnimated sprint = (SprintAnimated) ability.GetHiddenAction();
		// Sprint is only started when not already sprinting, so it cannot be stacked.
		if (distance > 1 && sprint.CanPerform(actor) && !activeEffects.UnderEffect(StatusEffectIndex.SPRINTING))
		{
			ability.Init();
			return ability;
		}
		
		return null;
	}
}
public class ManyFacedTanuki : SubBrain
{
	/// <summary>
	/// While in lantern or umbrella form the tanuki only rests. A target within distance 2 breaks
	/// the form, lantern first when both are present, and the tanuki still rests that turn.
	/// Otherwise it picks Demon Form (slot 1) and then Vaporize (slot 2), neither while vaporized.
	/// </summary>
	public override IAction GetInFightAction(Actor target)
	{
		float distance = Vector3.Distance(actor.transform.position, target.transform.position);

		bool unformed = activeEffects.UnderEffect(StatusEffectIndex.LATERNIZED);
		bool unfurled = activeEffects.UnderEffect(StatusEffectIndex.UMBRELLIZED);

		if (unformed || unfurled)
		{
			if (distance < 2)
			{
				activeEffects.RemoveStatusEffect(unformed ? StatusEffectIndex.LATERNIZED : StatusEffectIndex.UMBRELLIZED);
				activeEffects.UpdateEffects();
			}
			return RestAction.defaultRest;
		}

		HiddenAbility ability = (HiddenAbility) actionPool.GetAction(1);
		DemonFormAnimated demonForm = (DemonFormAnimated) ability.GetHiddenAction();
		if (demonForm.CanPerform(actor) && !activeEffects.UnderEffect(StatusEffectIndex.VAPORIZED))
		{
			ability.Init(TargetingPart.NOT_NEEDED);
			return ability;
		}

		ability = (HiddenAbility) actionPool.GetAction(2);
		VaporizeAnimated vaporize = (VaporizeAnimated) ability.GetHiddenAction();
		if (vaporize.CanPerform(actor) && !activeEffects.UnderEffect(StatusEffectIndex.VAPORIZED))
		{
			ability.Init();
			return ability;
		}

		return null;
	}


	public override IAction GetWanderingAction()
	{
		if (activeEffects.UnderEffect(StatusEffectIndex.LATERNIZED) || activeEffects.UnderEffect(StatusEffectIndex.UMBRELLIZED))
		{
			return RestAction.defaultRest;
		}

		// A single coin flip picks lantern (slot 3) or umbrella (slot 4). If the chosen shape
		// cannot be performed, the method returns null without trying the other.
		if (UnityEngine.Random.value < 0.5f)
		{
			HiddenAbility ability = (HiddenAbility) actionPool.GetAction(3);
			LanternShapeAnimated lantern = (LanternShapeAnimated) ability.GetHiddenAction();
			if (lantern.CanPerform(actor))
			{
				ability.Init(null);
				return ability;
			}
		}
		else
		{
			HiddenAbility ability = (HiddenAbility) actionPool.GetAction(4);
			UmbrellaShapeAnimated umbrella = (UmbrellaShapeAnimated) ability.GetHiddenAction();
			if (umbrella.CanPerform(actor))
			{
				ability.Init(null);
				return ability;
			}
		}

		return null;
	}
	
	public override IAction GetInSearchAction()
	{
		if (activeEffects.UnderEffect(StatusEffectIndex.LATERNIZED) || activeEffects.UnderEffect(StatusEffectIndex.UMBRELLIZED))
		{
			return RestAction.defaultRest;
		}
		return null;
	}
	
	/// <summary>
	/// Same coin-flip shape choice as wandering, but with no form check first.
	/// </summary>
	public override IAction GetBeginAmbushAction()
	{
		if (UnityEngine.Random.value < 0.5f)
		{
			HiddenAbility ability = (HiddenAbility) actionPool.GetAction(3);
			LanternShapeAnimated lantern = (LanternShapeAnimated) ability.GetHiddenAction();
			if (lantern.CanPerform(actor))
			{
				ability.Init(null);
				return ability;
			}
		}
		else
		{
			HiddenAbility ability = (HiddenAbility) actionPool.GetAction(4);
			UmbrellaShapeAnimated umbrella = (UmbrellaShapeAnimated) ability.GetHiddenAction();
			if (umbrella.CanPerform(actor))
			{
				ability.Init(null);
				return ability;
			}
		}
		return null;
	}
}

public class NotAChouchinTanuki : SubBrain
{
	/// <summary>
	/// While umbrellized it rests, and drops the form when the target is within distance 2.
	/// Otherwise the priority is Self Destruction (slot 4), Freezing Hug (slot 2) and Spit Flames
	/// (slot 1).
	/// </summary>
	public override IAction GetInFightAction(Actor target)
	{
		float distance = Vector3.Distance(actor.transform.position, target.transform.position);
		
		if (activeEffects.UnderEffect(StatusEffectIndex.UMBRELLIZED))
		{
			if (distance < 2)
			{
				activeEffects.RemoveStatusEffect(StatusEffectIndex.UMBRELLIZED);
				activeEffects.UpdateEffects();
			}
			return RestAction.defaultRest;
		}
		
		HiddenAbility ability = (HiddenAbility) actionPool.GetAction(4);
		SelfDestructionAnimated selfDestruction = (SelfDestructionAnimated) ability.GetHiddenAction();
		// Requires hp below half of maximum and the target within the blast radius at the
		// ability's level.
		if (selfDestruction.CanPerform(actor) && actor.stats.hp.currentValue < actor.stats.hp.maximumValue / 2 && distance <= selfDestruction.damageRadius[selfDestruction.ability.level])
		{
			ability.Init(TargetingPart.NOT_NEEDED);
			return ability;
		}

		targetActiveEffects = target.GetComponent<ActiveEffects>();
		bool targetIsFrozen = targetActiveEffects.UnderEffect(StatusEffectIndex.FREEZING);

		ability = (HiddenAbility) actionPool.GetAction(2);
		FreezingHugAnimated freezingHug = (FreezingHugAnimated) ability.GetHiddenAction();
		// Freezing Hug needs an orthogonal neighbour (distance exactly 1), a target not already
		// freezing and not immune to everything.
		if (freezingHug.CanPerform(actor) && distance == 1 && !targetIsFrozen && !targetActiveEffects.isImmuneToEverything)
		{
			ability.Init(TargetingPart.NOT_NEEDED);
			return ability;
		}

		ability = (HiddenAbility) actionPool.GetAction(1);
		SpitFlamesAnimated spit = (SpitFlamesAnimated) ability.GetHiddenAction();
		if (spit.CanPerform(actor) && spit.IsValidTarget(actor, target))
		{
			ability.Init(TargetingPart.NOT_NEEDED);
			return ability;
		}

		return null;
	}
	
	public override IAction GetWanderingAction()
	{
		if (activeEffects.UnderEffect(StatusEffectIndex.UMBRELLIZED))
		{
			return RestAction.defaultRest;
		}
		// Tries the umbrella shape on every wandering turn in which it is not already umbrellized
		// and the ability can be performed.
		HiddenAbility ability = (HiddenAbility) actionPool.GetAction(3);
		UmbrellaShapeAnimated umbrella = (UmbrellaShapeAnimated) ability.GetHiddenAction();
		if (umbrella.CanPerform(actor))
		{
			ability.Init(null);
			return ability;
		}
		return null;
	}
	
	public override IAction GetInSearchAction()
	{
		if (activeEffects.UnderEffect(StatusEffectIndex.UMBRELLIZED))
		{
			return RestAction.defaultRest;
		}
		return null;
	}
	
	public override IAction GetBeginAmbushAction()
	{
		HiddenAbility ability = (HiddenAbility) actionPool.GetAction(3);
		UmbrellaShapeAnimated umbrella = (UmbrellaShapeAnimated) ability.GetHiddenAction();
		if (umbrella.CanPerform(actor))
		{
			ability.Init(null);
			return ability;
		}
		return null;
	}
}

public class RubberBombTanuki : SubBrain
{
	/// <summary>
	/// Priority order: Shinigami Mask (slot 4) when below half hp and not yet masked, Self
	/// Destruction (slot 3) whenever the target is inside the blast radius, Translocate (slot 1)
	/// and Recharge (slot 2).
	/// </summary>
	public override IAction GetInFightAction(Actor target)
	{
		Vector3 position = actor.transform.position;
		Vector3 targetPosition = target.transform.position;
		float distance = Vector3.Distance(position, targetPosition);

		HiddenAbility ability = (HiddenAbility) actionPool.GetAction(4);
		ShinigamiMaskAnimated shinigamiMask = (ShinigamiMaskAnimated) ability.GetHiddenAction();
		if (shinigamiMask.CanPerform(actor) && actor.stats.hp.currentValue < actor.stats.hp.maximumValue / 2 && !activeEffects.UnderEffect(StatusEffectIndex.SHINIGAMI_MASK))
		{
			ability.Init();
			return ability;
		}

		ability = (HiddenAbility) actionPool.GetAction(3);
		SelfDestructionAnimated selfDestruction = (SelfDestructionAnimated) ability.GetHiddenAction();
		// Unlike the Fiery and Chouchin variants, this check has no hp condition, so any target in
		// range triggers it.
		if (selfDestruction.CanPerform(actor) && distance <= selfDestruction.damageRadius[ability.ability.level])
		{
			ability.Init(TargetingPart.NOT_NEEDED);
			return ability;
		}

		ability = (HiddenAbility) actionPool.GetAction(1);
		TranslocateAnimated translocate = (TranslocateAnimated) ability.GetHiddenAction();
		if (distance > 2 && translocate.CanPerform(actor))
		{
			Vector3 spot = position;
			// Same nearest-safe-spot selection as the other translocating variants. A candidate
			// must be more than 1 tile from the current position.
			List<Vector3> safeSpots = PathFinder.FindSafeUnoccupiedSpace(actor.game.level, actor, targetPosition);
			if (safeSpots.Count > 0)
			{
				List<Vector3> closestSpots = new List<Vector3>();
				float estimatedDistance = Vector3.Distance(targetPosition, safeSpots[0]);
				
				foreach (Vector3 safeSpot in safeSpots)
				{
					if (Vector3.Distance(targetPosition, safeSpot) > estimatedDistance) break;
					closestSpots.Add(safeSpot);
				}
				
				spot = closestSpots[UnityEngine.Random.Range(0, closestSpots.Count)];
			}
			
			if (Vector3.Distance(position, spot) > 1)
			{
				ability.Init(TargetingPart.NOT_NEEDED, spot);
				return ability;
			}
		}

		ability = (HiddenAbility) actionPool.GetAction(2);
		RechargeAnimated recharge = (RechargeAnimated) ability.GetHiddenAction();
		// Recharge is chosen only when sp is below half of its maximum.
		if (recharge.CanPerform(actor) && actor.stats.sp.currentValue < actor.stats.sp.maximumValue / 2)
		{
			ability.Init();
			return ability;
		}
		
		return null;
	}
}

/// <summary>
/// Base for every tanuki variant. TanukiBrain creates one, parents it and binds it to the shared
/// actor.
/// </summary>
public class SubBrain : MonsterBrain
{
	/// <summary>
	/// Order matters: TanukiBrain.SetSubBrain unlocks the actor's ability i as abilities[i].
	/// </summary>
	public AnimatedAction[] abilities; 

	protected override void Awake ()
	{
		base.Awake();
	}

	/// <summary>
	/// Intentionally empty together with LoadFromDictionary. A sub-brain stores nothing and is
	/// rebuilt from TanukiBrain's saved index.
	/// </summary>
	public override void SaveToDictionary (Dictionary<string, object> dictionary)
	{		
	}
	
	public override void LoadFromDictionary (Dictionary<string, object> dictionary)
	{			
	}
}

public class SummonerTanuki : SubBrain
{
	/// <summary>
	/// Priority order: Charm (slot 2) on an adjacent non-player, Summon Oni (slot 4) when none of
	/// its summons is present, retreat or rest toward a team 4 actor when hurt, Ki Echo (slot 1)
	/// and Dead Playthings (slot 3).
	/// </summary>
	public override IAction GetInFightAction(Actor target)
	{
		Vector3 position = actor.transform.position;
		Vector3 targetPosition = target.transform.position;
		float distance = Vector3.Distance(position, targetPosition);
		targetActiveEffects = target.GetComponent<ActiveEffects>();
		
		HiddenAbility ability = (HiddenAbility) actionPool.GetAction(2);
		CharmAnimated charm = (CharmAnimated) ability.GetHiddenAction();
		if (distance == 1 && !target.brain.IsPlayer() && !targetActiveEffects.isImmuneToEverything && !targetActiveEffects.UnderEffect(StatusEffectIndex.CHARMED) && charm.CanPerform(actor))
		{
			ability.Init(TargetingPart.NOT_NEEDED);
			return ability;
		}

		ability = (HiddenAbility) actionPool.GetAction(4);
		SummonOniAnimated onis = (SummonOniAnimated) ability.GetHiddenAction();
		if (onis.CanPerform(actor))
		{
			Level level = actor.game.level;
			bool summoned = false;
			// Scans every actor on the level. The summon is blocked as soon as one summoned actor
			// records this actor's index as its summoner. The cast assumes every actor with
			// isSummoned carries a Summoned status effect.
			foreach (Actor a in level.GetActors())
			{
				if (a.status.isSummoned)
				{
					Summoned summon = (Summoned) a.GetComponent<ActiveEffects>().GetStatusEffect(StatusEffectIndex.SUMMONED);
					if (summon.summonerIndex == actor.actorIndex)
					{
						summoned = true;
						break;
					}
				}
			}
			if (!summoned)
			{
				ability.Init();
				return ability;
			}
		}

		bool atFullHealth = actor.stats.hp.currentValue == actor.stats.hp.maximumValue;
		if (!atFullHealth)
		{
			// positions[0] is the first point of the line to the target. A team 4 actor there
			// makes the tanuki rest.
			Vector2[] positions = Brezenham.MakeLine(position, target.transform.position, true);
			Actor a = actor.game.level.ActorAt(positions[0]);
			if (a != null && a.Team == 4)
			{
				return RestAction.defaultRest;
			}
			if (actor.status.canMove)
			{
				// The offset is the tanuki's position minus that first point. It is reduced to
				// unit steps only when it lies on an axis: (0,-2) becomes (0,-1), a diagonal
				// offset is ignored, and a zero offset stays zero.
				Vector3 firstStep = position - new Vector3(positions[0].x, positions[0].y, 0);
				if (firstStep.x == 0 || firstStep.y == 0)
				{
					firstStep.x /= firstStep.x == 0 ? 1 : Mathf.Abs(firstStep.x);
					firstStep.y /= firstStep.y == 0 ? 1 : Mathf.Abs(firstStep.y);
					a = actor.game.level.ActorAt(position + firstStep);
					if (a != null && a.Team == 4)
					{
						// The walk happens only when a team 4 actor stands on the tile reached by
						// that unit step.
						return new WalkAction(firstStep);
					}
				}
			}
		}

		ability = (HiddenAbility) actionPool.GetAction(1);
		KiEchoAnimated kiEcho = (KiEchoAnimated) ability.GetHiddenAction();
		// && binds tighter than ||, so this reads (1 < distance <= 2) or hurt. A diagonal
		// neighbour at 1.41 qualifies at any health; a target 5 tiles away qualifies only when hp
		// is below maximum.
		if (distance > 1 && distance <= 2 || !atFullHealth)
		{
			if (kiEcho.CanPerform(actor))
			{
				ability.Init(TargetingPart.NOT_NEEDED);
				return ability;
			}
		}

		ability = (HiddenAbility) actionPool.GetAction(3);
		DeadPlaythingsAnimated deadPlaythings = (DeadPlaythingsAnimated) ability.GetHiddenAction();
		if (deadPlaythings.CanPerform(actor))
		{
			bool seesBones = false;
			// Cast only when at least one item pile in the actor's field of view contains bones.
			foreach (Pile pile in actor.ItemsInFov())
			{
				if (pile.Contains(ItemIndex.PILE_OF_BONES))
				{
					seesBones = true;
					break;
				}
			}
			if (seesBones)
			{
				ability.Init();
				return ability;
			}
		}
		return null;
	}
}

public class YukiOnnaBrain : MonsterBrain
{
	/// <summary>
	/// Pool actions are cast directly, not unwrapped from HiddenAbility. While vaporized it rests
	/// when the target is within distance 2 and otherwise returns null. Outside that state the
	/// priority is Vaporize (slot 4) whenever possible, Freezing Hug (slot 2), Throw Icicle (slot
	/// 1) and Winter (slot 3).
	/// </summary>
	public override IAction GetInFightAction(Actor target)
	{
		
		float distance = Vector3.Distance(actor.transform.position, target.transform.position);
		targetActiveEffects = target.GetComponent<ActiveEffects>();
		bool targetIsFrozen = targetActiveEffects.UnderEffect(StatusEffectIndex.FREEZING);
		
		if (activeEffects.UnderEffect(StatusEffectIndex.VAPORIZED))
		{
			if (distance < 2)
			{
				return RestAction.defaultRest;
			}
			return null;
		}
		
		VaporizeAnimated vaporize = (VaporizeAnimated) actionPool.GetAction(4);
		// Checked before any attack, so whenever Vaporize can be performed it wins over every
		// other option.
		if (vaporize.CanPerform(actor))
		{
			vaporize.Init();
			return vaporize;
		}

		FreezingHugAnimated freezingHug = (FreezingHugAnimated) actionPool.GetAction(2);
		if (distance == 1 && !targetIsFrozen && !targetActiveEffects.isImmuneToEverything && freezingHug.CanPerform(actor))
		{
			freezingHug.Init(TargetingPart.NOT_NEEDED);
			return freezingHug;
		}

		ThrowIcicleAnimated throwIcicle = (ThrowIcicleAnimated) actionPool.GetAction(1);
		if (distance > 1 && throwIcicle.CanPerform(actor) && Brezenham.CanMakeShootingLine(actor.transform.position, target.transform.position, actor.fov.size, actor.game.level))
		{
			throwIcicle.Init(TargetingPart.NOT_NEEDED);
			return throwIcicle;
		}

		// EffectsAt may give null for a tile with no effects, which the Winter check treats as no
		// snow.
		EffectPile pileAtTarget = actor.game.level.EffectsAt(target.transform.position);
		WinterAnimated winter = (WinterAnimated) actionPool.GetAction(3);
		if (distance < 3 && !target.status.isImmuneToSnow && winter.CanPerform(actor))
		{
			if (pileAtTarget == null || !pileAtTarget.Contains(EffectIndex.SNOWPATCH))
			{
				// Winter is also refused while the actor can see any snow patch, not only one
				// under the target.
				if (!actor.CanSeeEffect(EffectIndex.SNOWPATCH))
				{
					winter.Init();
					return winter;
				}
			}
		}
		
		return null;
	}

	public override IAction GetWanderingAction()
	{
		if (activeEffects.UnderEffect(StatusEffectIndex.VAPORIZED))
		{
			return null;
		}
		// Random.value below 0.05 means about one wandering turn in twenty tries Vaporize.
		if (UnityEngine.Random.value < 0.05f)
		{
			VaporizeAnimated vaporize = (VaporizeAnimated) actionPool.GetAction(4);
			if (vaporize.CanPerform(actor))
			{
				vaporize.Init();
				return vaporize;
			}
		}
		return null;
	}
}
