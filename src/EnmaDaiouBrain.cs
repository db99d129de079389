using System;
using System.Collections.Generic;
using UnityEngine;

public class EnmaDaiouBrain : MonsterBrain
{
	/// <summary>
	/// Priority order: torment, translocate closer, summon, coin toss; null falls back to walking
	/// or melee.
	/// </summary>
	public override IAction GetInFightAction(Actor target)
	{
		Vector3 actorPosition = actor.transform.position;
		Vector3 targetPosition = target.transform.position;
		float distance = Vector3.Distance(actorPosition, targetPosition);
		targetActiveEffects = target.GetComponent<ActiveEffects>();

		//Use Torment if possible
		TormentAnimated torment = (TormentAnimated)(actionPool.GetAction((int)ActionIndex.AI_TORMENTACTION));
		// Bleeding targets are skipped so torment is not wasted on an effect already running.
		if (torment.CanPerform(actor) && !targetActiveEffects.isImmuneToEverything && !targetActiveEffects.UnderEffect(StatusEffectIndex.BLEEDING)) {
			torment.Init(new object[0]);
			return torment;
		}

		//Translocate closer if possible
		TranslocateAnimated move = (TranslocateAnimated)(actionPool.GetAction((int)ActionIndex.AI_TRANSLOCATEACTION));
		// Only when farther than 2 units away, that is, not next to the target.
		if (distance > 2.0f && move.CanPerform(actor)) {
			Vector3 location = actorPosition;
			List<Vector3> safeSpots = PathFinder.FindSafeUnoccupiedSpace(actor.game.level, actor, targetPosition);

			// The loop stops at the first spot farther than the first one, so the list is assumed
			// sorted nearest first; any ties at that nearest distance are collected and one is
			// picked at random.
			if (safeSpots.Count > 0) {
				List<Vector3> closestSpots = new List<Vector3>();
				float safeDistance = Vector3.Distance(targetPosition, safeSpots[0]);

				foreach (Vector3 coord in safeSpots) {
					if (Vector3.Distance(targetPosition, coord) > safeDistance) {
						break;
					}
					closestSpots.Add(coord);
				}

				// Random.Range with ints excludes the upper bound, so every index is valid; the
				// list holds at least safeSpots[0].
				location = closestSpots[UnityEngine.Random.Range(0, closestSpots.Count)];
			}

			//Move only if location is different from actor's current location
			if (Vector3.Distance(actorPosition, location) > 1.0f) {
				move.Init(new object[2] { TargetingPart.NOT_NEEDED, location });
				return move;
			}
		}

		//Summoning oni if none of the actors in the level was summoned by this actor
		SummonOniAnimated summon = (SummonOniAnimated)(actionPool.GetAction((int)ActionIndex.AI_SUMMONONIACTION));
		if (summon.CanPerform(actor)) {
			Level currentLevel = actor.game.level;
			bool hasLiveSummon = false;

			// hasLiveSummon is set true when one of this actor's summons is still alive, which blocks
			// another summon.
			foreach (Actor actorInLevel in currentLevel.GetActors()) {
				if (actorInLevel.status.isSummoned) {
					Summoned summonedEffect = (Summoned)actorInLevel.GetComponent<ActiveEffects>().GetStatusEffect(StatusEffectIndex.SUMMONED);

					if (summonedEffect.summonerIndex == actor.actorIndex) {
						hasLiveSummon = true;
						break;
					}
				}
			}

			if (!hasLiveSummon) {
				summon.Init(new object[0]);
				return summon;
			}
		}

		//Gamble if actor has at most 50% hits
		CoinTossAnimated gamble = (CoinTossAnimated)(actionPool.GetAction((int)ActionIndex.AI_COINTOSSACTION));
		// Same integer halving as above, but inclusive: with 10 max hp, 5 or less allows the toss.
		if (gamble.CanPerform(actor) && actor.stats.hp.currentValue <= actor.stats.hp.maximumValue/2) {
			gamble.Init(new object[1] { TargetingPart.NOT_NEEDED });
			return gamble;
		}

		return null;
	}
}
