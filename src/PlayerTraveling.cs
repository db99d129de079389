/*
 * Walks the player along a path given to Init, one node per turn. ProcessTurn returns true to stop
 * when the actor can't move, non-oni hostiles are seen, a repath was flagged, the path ends, hp
 * dropped since the first step, or the next tile holds a blocking effect. Otherwise it sets the
 * offset that GetAction walks.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerTraveling : Dormant
{
	Vec2d destination;
	Vec2d[] path;
	int indexInPath;
	Vector3 offset;
	bool regeneratePaths;
	bool firstStep;
	float walkDuration;
	int actorHealth;
	List<Actor> hostiles;
	EffectPile effects;
	
	public PlayerTraveling()
	{

	}

	/// <summary>
	/// Must run before ProcessTurn; it also allocates the hostile list that ProcessTurn fills.
	/// </summary>
	public void Init(Vec2d destination, Vec2d[] path) {
		this.destination = destination;
		this.path = path;
		indexInPath = 0;
		regeneratePaths = false;
		firstStep = true;

		hostiles = new List<Actor>();
	}
	
	public override bool ProcessTurn(Actor actor, FSM fsm)
	{
		//player will travel until it sees a hotile or needs to regenerate paths
		if (!firstStep && !actor.status.canMove) {
			return true;
		}

		//in case the player can see hostiles
		if (!firstStep && actor.CanSeeHostiles()) {
			actor.VisibleHostiles(hostiles);
			bool allowTraveling = true;
			foreach (Actor hostile in hostiles) {
				// Seen oni alone never stop travel; any other yokai does.
				if (hostile.yokaiIndex != YokaiIndex.ONI) {
					allowTraveling = false;
					break;
				}
			}

			if (!allowTraveling) {
				return true;
			}
		}

		if (regeneratePaths) {
			return true;
		}

		if (path == null || indexInPath == path.Length) {
			return true;
		}

		if (firstStep) {
			// The first step records hp as the baseline for every later hurt check.
			actorHealth = actor.stats.hp.currentValue;
			walkDuration = 0.0f;

			firstStep = false;
		} else {
			//if the actor was hurt in the last step, fully rest and stop travelling
			if (actor.stats.hp.currentValue < actorHealth) {
				return true;
			}

			effects = actor.game.level.EffectsAt(path[indexInPath]);
			if (effects != null) {
				IEnumerable<Effect> actorEffects = effects.GetEffects();
				// Ground immunity skips every effect check below except fire clouds.
				bool actorMayStep = !actor.status.isImmuneToGroundEffects;

				foreach(Effect effect in actorEffects) {
					int i = effect.index;
					if (i == EffectIndex.FIRE_CLOUD) {
						return true;
					} else if (actorMayStep) {
						if ((!actor.status.isImmuneToSpiderWeb && (i == EffectIndex.SPIDERWEB || i == EffectIndex.ENCHANTED_SPIDERWEB)) ||
							(!actor.status.hasShrubsAffinity && i == EffectIndex.KODAMA_SHRUB) || 
							(!actor.status.isImmuneToAcid && i == EffectIndex.SLIMY_POOL) ||
							(!actor.status.isImmuneToSnow && i == EffectIndex.SNOWPATCH)) {
							return true;
						} else if (i == EffectIndex.BEARTRAP) {
							Beartrap trap = (Beartrap)effect;
							// Only an armed beartrap stops travel.
							if (!trap.isDisarmed) {
								return true;
							}
						}
					}
				}
			}

			// Steps after the first get a 0.02 walk duration; the first step uses 0.
			walkDuration = 0.02f;
		}
		
		offset.x = path[indexInPath].x - actor.transform.position.x;
		offset.y = path[indexInPath].y - actor.transform.position.y;
		return false;
	}

	public override IAction GetAction(ActionPool actionPool)
	{
		return new WalkAction(offset, walkDuration);
	}

	public override void OnRegeneratePaths(Actor actor, Vector3 pos)
	{
		regeneratePaths = true;

		// The flag stays set unless the changed tile is on the path and holds another actor allied
		// by FACTIONS_RELATIONS. A change off the path keeps it set, so travel stops.
		if (path != null) {
			Vec2d p = new Vec2d(pos);
			foreach (Vec2d vec in path) {
				if (vec == p) {
					Actor actorInPos = actor.game.level.ActorAt(vec);
					if (actorInPos != null && actorInPos != actor) {
						if (Constants.FACTIONS_RELATIONS[actor.Team, actorInPos.Team] == Constants.ALLIANCE) {
							regeneratePaths = false;
						}
					}
					return;
				}
			}
		}

	}

	public override void OnPositionChanged(Actor actor)
	{
		indexInPath++;
	}
}
