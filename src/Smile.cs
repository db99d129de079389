/*
 * Turns the actor into the kind of yokai whose corpse lies on its cell. The corpse is consumed and
 * the inventory is carried over. A new actor built by YokaiIndex takes the old one's place, level,
 * facing and initiative slot, along with either player control or the experience drop. A
 * Shapeshifted status naming both forms goes on the new actor before the old one is marked dead
 * and destroyed.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using System.Linq;

public class Smile : GarravexAction {

	public Smile(float duration) {
		this.duration = duration;
	}

	public override ActionResult OnPerform() {
		Level level = game.level;
		Pile corpses = level.ItemsAt(actor.transform.position);
		Item corpse = null;
		// The first item with the corpse index is used.
		foreach (Item item in corpses.GetItems()) {
			if (item.itemIndex == ItemIndex.CORPSE) {
				corpse = item;
				break;
			}
		}
		level.RemoveItem(corpse);
		int oldYokaiIndex = corpse.GetComponent<MadeFrom>().yokaiIndex;
		GameObject.Destroy(corpse.gameObject);
		// isDead is raised only around RemoveAllItems and, later, AddBunchOfItems.
		actor.status.isDead = true;
		List<Item> items = actor.GetComponent<Inventory>().RemoveAllItems();
		actor.status.isDead = false;
		Shapeshifted statusEffect = StatusEffectIndex.MakeStatusEffect(StatusEffectIndex.NOPPERABOU) as Shapeshifted;
		statusEffect.Init(actor, 0);

		// The returned slot is reused so that the clone acts where the old actor would have.
		int cloneInitiative = level.RemoveActor(actor);
		Actor clone = YokaiIndex.MakeYokai(oldYokaiIndex);
		if (!actor.brain.IsPlayer() && oldYokaiIndex == YokaiIndex.TANUKI_ID) {
			int brain = UnityEngine.Random.Range(0, YokaiIndex.instance.tanukiBrains.Length);
			(clone.brain as TanukiBrain).SetSubBrain(brain, false);
		}

		clone.characterProgression.SetLevel(actor.characterProgression.level);
		if (actor.brain.IsPlayer() && oldYokaiIndex == YokaiIndex.TANUKI_ID) {
			int playerLevel = Mathf.Min(16, 
			                            actor.characterProgression.level);
			ActionPool cloneActionPool = clone.GetComponent<ActionPool>();
			Ability[] abilities = cloneActionPool.GetAbilities();
			int abilityIndex = 0;
			// Spreads min(level, 16) ability levels over the first four abilities, with each try
			// at 50% and maxed abilities skipped; level 5 yields five random raises.
			while (playerLevel > 0) {
				if (UnityEngine.Random.value < .5f && 
				    abilities[abilityIndex].level < Ability.MAX_LEVEL) {
					abilities[abilityIndex].level++;
					playerLevel--;
				}
				abilityIndex = (abilityIndex + 1) % 4;
			}

			foreach (Ability ability in abilities)
				if (ability.level >= 0)
					ability.GetComponent<HiddenAbility>().UnlockAbility(AbilityIndex.RandomIndices(cloneActionPool)[0]);
		}

		if (!actor.facingRight)
			clone.OnFacingDirectionChanged(-1f);

		clone.status.isDead = true;
		clone.GetComponent<Inventory>().AddBunchOfItems(items);
		clone.status.isDead = false;

		if (actor.brain.IsPlayer())
			game.MakeMonsterIntoPlayer(clone);

		clone.InitOnLevel(game, game.level, actor.transform.position);
		if (actor.brain.IsPlayer()) {
			PlayerBrain playerBrain = actor.brain as PlayerBrain;
			PlayerBrain cloneBrain = clone.brain as PlayerBrain;
			cloneBrain.Sync(playerBrain);
			cloneBrain.OnPositionChanged(Vector3.zero);
		}
		else {
			clone.GetComponent<Death>().dropExp = actor.GetComponent<Death>().dropExp;
		}

		// Reclaims the old initiative slot, then moves the turn on.
		game.level.ChangeActorIndex(clone, cloneInitiative);
		game.level.AdvanceActor();

		statusEffect.whatWereYou = YokaiIndex.yokai[actor.yokaiIndex].yokaiNameKey;
		statusEffect.whatAreYou = YokaiIndex.yokai[clone.yokaiIndex].yokaiNameKey;
		clone.GetComponent<ActiveEffects>().AddStatusEffect(statusEffect);

		// Uses the old actor's position, which is still valid because the actor is destroyed only
		// at the end.
		game.level.RegeneratePathsAroundPoint(actor.transform.position);
		actor.status.isDead = true;
		game.level.DirtyVisibility();
		game.level.RefreshVisibility(game.playerMonster.fov);
		GameObject.Destroy(actor.gameObject);
		return Succeed();
	}
}
