/*
 * Performs a thrust along a precomputed trajectory. The actor attacks the actors on that path and
 * lands on the nearest free, traversable cell at or before where it stopped. When the player can
 * see the trajectory, a projectile object is spawned, and AfterTravel runs from its hit and
 * end-of-path callbacks. Otherwise the path is scanned at once. The trajectory field must be
 * assigned before OnPerform runs.
 */
using UnityEngine;
using UnityEngine.Events;

public class Impale : GarravexAction {
	public static float FLYING_TIME = 0.02f;
	public Vector2[] trajectory;
	private GameObject tacklingOni;
	private Dice damage;
	private int bleedingTurns;
	private AudioClip sfx;
	private bool scales;
	
	public Impale (GameObject tacklingOni, Dice damage, int bleedingTurns, AudioClip sfx, bool scales, float duration) {
		this.tacklingOni = tacklingOni;
		this.damage = damage;
		this.bleedingTurns = bleedingTurns;
		this.sfx = sfx;
		this.scales = scales;
		this.duration = duration;
	}
	
	public override ActionResult OnPerform () {
		// At max level the scaling number is added to both the damage shift and the bleeding
		// turns. The shift goes onto a new Dice built from the old one rather than onto the
		// instance passed in.
		if (scales) {
			int engraving = actor.characterProgression.AbilityScalingNumber();
			damage = new Dice(damage);
			damage.shift += engraving;
			bleedingTurns += engraving;
		}
		if (game.SeenByThePlayer(trajectory)) {
			actor.visibility.SetVisibility(true, false, true);
			GameObject flying = MonoBehaviour.Instantiate(
				tacklingOni, Vector3.zero, Quaternion.identity
			);
			if (!actor.facingRight) {
				flying.transform.localScale = new Vector3(-1f, 1f, 1f);
			}
			FollowContinousTrajectory projectile = flying.GetComponent<FollowContinousTrajectory>();
			// Flight time grows with path length; for example, 5 cells take 5 * 0.02 = 0.1
			// seconds. The callback reports whether the hit landed.
			projectile.Init(trajectory, trajectory.Length * FLYING_TIME,
				(Actor obstacle, int trajectoryIndex) => {
					return AfterTravel(obstacle, trajectoryIndex);
				}, false, actor.game.level
			);
			projectile.SetOnReachedTheEnd(() => {
				AfterTravel(null, this.trajectory.Length - 1);
			});
			EventManager.TriggerEventOneArg("side effect", this.trajectory.Length * FLYING_TIME * 2f);
		} else {
			Actor target = null;
			int i = 0;
			bool succeeded = false;
			// Each actor found on the path gets its own AfterTravel call, so the actor may be
			// moved more than once.
			foreach (Vector2 point in trajectory) {
				target = game.level.ActorAt(point);
				if (target != null) {
					AfterTravel(target, i);
					succeeded = true;
				}
				++i;
			}
			// With no actor on the path, the actor just travels to the last cell.
			if (!succeeded) {
				AfterTravel(null, this.trajectory.Length - 1);
			}
		}
		return Succeed();
	}
	
	private bool AfterTravel(Actor target, int trajectoryIndex) {
		// Only a path of two or more cells counts as movement. The bonus rewards distance: a hit
		// at index 2 adds 3 to the rolled damage.
		bool moved = trajectory.Length > 1 && trajectoryIndex >= 0;
		int impaleBonus = 0;
		
		if (moved) {
			impaleBonus = trajectoryIndex + 1;
		}
		Attack.Info result = Attack.Info.Miss;
		if (target != null) {
			Attack impaleAttack = new Attack(damage.Roll() + impaleBonus, Attack.MAX_TO_HIT);
			result = impaleAttack.Perform(this, actor, target);
			
			int damageMade = result.damage;
			if (!target.status.isDead && damageMade > 0) {
				if (bleedingTurns > 0) {
					Bleeding bleeding = (Bleeding) StatusEffectIndex.MakeStatusEffect(StatusEffectIndex.BLEEDING);
					bleeding.Init(actor, 1, 2, bleedingTurns);
					target.GetComponent<ActiveEffects>().AddStatusEffect(bleeding);
				}
			}

			if (actor.visibility.inFov || target.visibility.inFov) {
				if (result.hit) {
					EventManager.TriggerEventOneArg("play sfx", sfx);
				} else {
					actor.SendMessage("OnSoundEvent", SoundGenerator.Sounds.Miss, SendMessageOptions.DontRequireReceiver);
				}
			}
		}
		
		if (moved) {
			Vector2 pos = this.trajectory[trajectoryIndex];
			Actor previousOne = game.level.ActorAt(pos);
			// Steps back from the contact index until the cell holds no actor and is traversable.
			// For example, a target at index 3 occupies that cell, so the actor lands on index 2
			// if that cell is free.
			while (previousOne != null || !game.level.mapLayer[(int) pos.y, (int) pos.x].traversable) {
				--trajectoryIndex;
				pos = this.trajectory[trajectoryIndex];
				previousOne = game.level.ActorAt(pos);
			}
			// Unit visibility is marked dirty before the position changes. For the player, the
			// field of view is recomputed afterwards.
			game.level.DirtyUnitVisibility();
			actor.SetPosition(pos, true);
			game.level.RegeneratePathsAroundPoint(pos);
			if (actor.brain.IsPlayer()) {
				game.level.RefreshVisibility(actor.fov);
			}
		}
		
		// Restores full visibility, which the projectile branch changed before the flight.
		actor.visibility.SetVisibility(true, true, true);
		
		return result.hit;
	}
}
