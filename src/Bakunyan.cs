/*
 * Sends an animated shot along trajectory, which the caller must set, along with
 * secondaryTrajectory, before OnPerform. The last trajectory cell takes center damage and each
 * secondary cell takes peripheral damage. If the player can see the path, these hits wait for the
 * FollowToTheEnd animation to reach its end; otherwise they land at once. SowFire shows a cloud
 * where the player can see it and attacks any actor on the cell.
 */
using UnityEngine;

public class Bakunyan : GarravexAction {
	/// <summary>
	/// Seconds of flight per trajectory cell; BakunyanAnimated also uses it to size the blocking
	/// time.
	/// </summary>
	public static float FLYING_TIME = 0.06f;
	public Vector2[] trajectory;
	public Vector2[] secondaryTrajectory;
	GameObject bakunyan;
	GameObject fireCloud;
	Dice centerDamage;
	Dice peripheralDamage;
	bool scales;

	public Bakunyan(GameObject bakunyan, GameObject fireCloud, float fireCloudLifeSpan, Dice centerDamage, Dice peripheralDamage, bool scales, float duration) {
		this.bakunyan = bakunyan;
		this.fireCloud = fireCloud;
		this.centerDamage = centerDamage;
		this.peripheralDamage = peripheralDamage;
		this.scales = scales;
		this.duration = duration;
	}

	public override ActionResult OnPerform() {
		// At max level, both dice gain the scaling number on newly built Dice objects, so the
		// shift of the objects passed to the constructor is left alone.
		if (scales) {
			int scalingNumber = actor.characterProgression.AbilityScalingNumber();
			centerDamage = new Dice(centerDamage);
			centerDamage.shift += scalingNumber;
			peripheralDamage = new Dice(peripheralDamage);
			peripheralDamage.shift += scalingNumber;
		}
		if (game.SeenByThePlayer(trajectory)) {
			GameObject anim = GameObject.Instantiate(bakunyan, Vector3.zero, Quaternion.identity);
			FollowToTheEnd fte = anim.GetComponent<FollowToTheEnd>();
			// Example: a 5-cell trajectory flies for 5 * 0.06 = 0.3 seconds.
			float flyingTime = trajectory.Length * FLYING_TIME;
			fte.Init(trajectory, flyingTime, delegate() {
				SowFire(trajectory[trajectory.Length - 1], centerDamage);
				foreach (Vector2 neighbor in secondaryTrajectory) {
					SowFire(neighbor, peripheralDamage);
				}
			}, actor.game.level);
			fte.SetDirectional();
		}
		else {
			SowFire(trajectory[trajectory.Length - 1], centerDamage);
			foreach (Vector2 neighbor in secondaryTrajectory) {
				SowFire(neighbor, peripheralDamage);
			}
		}
		return Succeed();
	}

	void SowFire(Vector2 place, Dice damage) {
		if (game.SeenByThePlayer(place)) {
			GameObject fclone = GameObject.Instantiate(fireCloud, (Vector3)place, Quaternion.identity);
			Effect fire = fclone.GetComponent<Effect>();
			fire.Init(actor, actor.game.level);
		}

		Actor victim = actor.game.level.ActorAt(place);
		if (victim != null) {
			Attack attack = new Attack(damage.Roll(), Attack.MAX_TO_HIT);
			attack.Perform(this, actor, victim);
		}
	}
}
