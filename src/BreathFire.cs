/*
 * Breathes fire along a trajectory of cells that the caller sets before OnPerform. When the player
 * can see the line, a breath effect is placed and oriented at the first cell. One delayed
 * coroutine per cell then spawns a short-lived cloud and hits that cell's occupant. When the line
 * is unseen, every occupant is hit at once. OnFireHit rolls the damage and may add a burning
 * status.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class BreathFire : GarravexAction {
	public Vector2[] trajectory;
	/// <summary>
	/// Component whose StartCoroutine runs the per-cell fire coroutines.
	/// </summary>
	AnimatedAction animatedAction;
	GameObject fireBreath;
	GameObject fireCloud;
	Dice fireDamage;
	float fireDelay;
	float fireCloudLifeSpan;
	int burnDuration;
	bool scales;

	public BreathFire(AnimatedAction animatedAction, GameObject fireBreath, GameObject fireCloud, Dice fireDamage, 
	                  float fireDelay, float fireCloudLifeSpan, int burnDuration, bool scales, float duration) {
		this.animatedAction = animatedAction;
		this.fireBreath = fireBreath;
		this.fireCloud = fireCloud;
		this.fireDamage = fireDamage;
		this.fireDelay = fireDelay;
		this.fireCloudLifeSpan = fireCloudLifeSpan;
		this.burnDuration = burnDuration;
		this.scales = scales;
		this.duration = duration;
	}

	public override ActionResult OnPerform() {
		// At max level, the scaling number raises both the damage shift and the number of burn
		// turns.
		if (scales) {
			int scalingNumber = actor.characterProgression.AbilityScalingNumber();
			fireDamage = new Dice(fireDamage);
			fireDamage.shift += scalingNumber;
			burnDuration += scalingNumber;
		}
		if (game.SeenByThePlayer(trajectory)) {
			GameObject fireAnim = GameObject.Instantiate(fireBreath, (Vector3)trajectory[0], Quaternion.identity);
			// Mirrors the effect horizontally for a left-facing actor.
			if (!actor.facingRight)
				fireAnim.transform.localScale = new Vector3(-1f, 1f, 1f);

			Vector2 rotationVector = trajectory[0] - new Vector2(actor.transform.position.x, actor.transform.position.y);
			// A first cell above or below the actor turns the effect 90 degrees, with the sign
			// flipped by facing; a level line (y of 0) keeps no rotation.
			if (rotationVector.y > 0) {
				int dir = actor.facingRight ? 90 : -90;
				fireAnim.transform.localRotation = Quaternion.AngleAxis(dir,
				                                       new Vector3(0, 0, 1));
			} else if (rotationVector.y < 0) {
				int dir = actor.facingRight ? -90 : 90;
				fireAnim.transform.localRotation = Quaternion.AngleAxis(dir,
				                                       new Vector3(0, 0, 1));
			}

			Effect fire = fireAnim.GetComponent<Effect>();
			fire.Init(actor, actor.game.level);
			// Cell i-1 ignites after fireDelay * i: with a delay of 0.05 and 4 cells, at 0.05,
			// 0.10, 0.15 and 0.20 s.
			for (int i = 1; i <= trajectory.Length; ++i)
				animatedAction.StartCoroutine(MakeFire(fireDelay * i, trajectory[i-1]));
			EventManager.TriggerEventOneArg("side effect", fireDelay * trajectory.Length);
		}
		else {
			Actor victim = null;
			foreach (Vector2 pos in trajectory) {
				victim = game.level.ActorAt(pos);
				if (victim != null)
					OnFireHit(victim);
			}
		}
		return Succeed();
	}

	public IEnumerator MakeFire(float delay, Vector3 pos) {
		yield return new WaitForSeconds(delay);
		Effect fireCloudClone = EffectIndex.MakeEffect(fireCloud, pos);
		BriefCloud clone = fireCloudClone.GetComponent<BriefCloud>();
		clone.lifespan = fireCloudLifeSpan;
		clone.Init(actor, actor.game.level);
		Actor victim = actor.game.level.ActorAt(pos);
		if (victim != null)
			OnFireHit(victim);
	}

	void OnFireHit(Actor victim) {
		// Burning is added only when the hit dealt damage and burnDuration is positive; it deals
		// Dice(1, 1) each turn.
		Attack fireAttack = new Attack(fireDamage.Roll(), Attack.MAX_TO_HIT, true);
		int damage = fireAttack.Perform(this, actor, victim).damage;
		if (damage > 0)
		{
			if (burnDuration > 0) {
				DamageEachTurn statusEffect = StatusEffectIndex.MakeStatusEffect(
					StatusEffectIndex.ON_FIRE) as DamageEachTurn;
				statusEffect.Init(actor, new Dice(1, 1), burnDuration);
				victim.GetComponent<ActiveEffects>().AddStatusEffect(
					statusEffect);
			}
		}
	}
}
