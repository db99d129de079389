/*
 * Throws an icicle along a precomputed trajectory at the first actor it hits, rolling an attack
 * that may also freeze the target. If the player sees any tile of the path, a projectile object
 * flies it and reports each obstacle through a callback. Otherwise the tiles are scanned at once.
 * Both paths go through OnIcicleHit, which decides the hit and the freeze.
 */
using UnityEngine;

public class ThrowIcicle : GarravexAction {

	/// <summary>
	/// Seconds of flight per trajectory tile, so a 10-tile path flies for 0.5 s.
	/// </summary>
	public static float FLYING_TIME = 0.05f;

	public Vector2[] trajectory;
	public GameObject icicle;

	public Dice icicleDamage;
	public int icicletoHit;

	public float freezingChance;
	public int freezingDamage;
	public int freezingSlowdown;
	public int freezingTurns;

	bool scales;

	public ThrowIcicle(GameObject icicle, Dice icicleDamage, int icicletoHit, float freezingChance,
        int freezingDamage, int freezingSlowdown, int freezingTurns, bool scales, float duration) {
		this.icicle = icicle;
		this.icicleDamage = icicleDamage;
		this.icicletoHit = icicletoHit;
		this.freezingChance = freezingChance;
		this.freezingDamage = freezingDamage;
		this.freezingSlowdown = freezingSlowdown;
		this.freezingTurns = freezingTurns;
		this.scales = scales;
		this.duration = duration;
	}

	public override ActionResult OnPerform() {

		if (scales) {
            
            int plus = actor.characterProgression.AbilityScalingNumber();

            // The dice are copied before shifting, so the Dice passed to the constructor keeps its
            // shift. freezingTurns, by contrast, grows on this action itself.
            icicleDamage = new Dice(icicleDamage);
            icicleDamage.shift += plus;

            freezingTurns += plus;
       }

		// To-hit is computed once here and captured by the delegate, so every hit during the
		// flight uses this value.
		int currentToHit = actor.stats.ToHit () + icicletoHit;

		if (game.SeenByThePlayer (trajectory)) {
			
			GameObject icicleInstance = GameObject.Instantiate (icicle, Vector3.zero, Quaternion.identity);
			FollowContinousTrajectory flyingIcicle = icicleInstance.GetComponent<FollowContinousTrajectory> ();

			float time = trajectory.Length * FLYING_TIME;

			// For each obstacle, the projectile gets back the attack's hit flag from the callback.
			flyingIcicle.Init (trajectory, time, delegate(Actor obstacle, int trajectoryIndex) {
				return OnIcicleHit(obstacle, trajectoryIndex, currentToHit);
			}, false, actor.game.level);

			flyingIcicle.SetDirectional (actor.transform.position);

		} else {

			Actor obstacle = null;
			foreach (Vector2 pos in trajectory) {
				obstacle = game.level.ActorAt (pos);
				// A miss lets the scan continue to the next actor further along the path.
				if (obstacle != null && OnIcicleHit (obstacle, 0, currentToHit)) {
					break; // has hit
				}
			}
		}
		        
		return Succeed ();
	}

	private bool OnIcicleHit(Actor obstacle, int trajectoryIndex, int toHit) {

		Attack attack = new Attack (icicleDamage.Roll(), toHit, true);
		Attack.Info info = attack.Perform (this, actor, obstacle);

		// Freezing needs a hit and then a random draw below freezingChance. With a chance of 0.25,
		// about one hit in four freezes.
		if (info.hit && Random.value < freezingChance) {
			Freezing freezing = (Freezing) StatusEffectIndex.MakeStatusEffect (StatusEffectIndex.FREEZING);
			freezing.Init (actor, freezingDamage, freezingSlowdown, freezingTurns);
			obstacle.GetComponent<ActiveEffects> ().AddStatusEffect (freezing);
		}

		return info.hit;
	}
}
