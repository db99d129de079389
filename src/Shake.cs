/*
 * Sends a shockwave over every valid cell on the square rings of radius 1 to 4 around the actor,
 * weakening damage and energy drain with each ring. When the actor's cell is in the player's field
 * of view, each cell gets a delayed shake animation that applies the hit when it finishes.
 * Otherwise hits are applied at once, and only to cells holding an actor.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Shake : GarravexAction {
	private static int RADIUS = 4;
	private GameObject cellShakePrefab;
	private Dice baseDamage;
	private int baseEnergy;
	private float damageLoss;
	private float energyLoss;
	private bool scales;

	public Shake (GameObject cellShakePrefab, Dice baseDamage, int baseEnergy, float damageLoss, float energyLoss, bool scales, float duration) {
		this.cellShakePrefab = cellShakePrefab;
		this.baseDamage = baseDamage;
		this.baseEnergy = baseEnergy;
		this.damageLoss = damageLoss;
		this.energyLoss = energyLoss;
		this.scales = scales;
		this.duration = duration;
	}
	
	public override ActionResult OnPerform () {
		if (scales) {
			int engraving = actor.characterProgression.AbilityScalingNumber();
			baseDamage = new Dice(baseDamage);
			baseDamage.shift += engraving;
		}
		Level level = actor.game.level;
		Vector3 pos = actor.transform.position;
		int x = (int) pos.x;
		int y = (int) pos.y;
		int radius;
		for (radius = 1; radius <= Shake.RADIUS; ++radius) {
			List<Vector3> positions = level.ValidPositions(FOV.SquareBorder(x, y, radius));
			foreach (Vector3 lookAt in positions) {
				// Damage is rolled separately for each cell. For example, with damageLoss 1.5 at
				// radius 3, (int) 4.5 = 4 is subtracted.
				int currentDamage = this.baseDamage.Roll() - (int) (this.damageLoss * radius);
				int currentEnergy = this.baseEnergy - (int) (this.energyLoss * radius);
				if (actor.game.playerMonster.fov.fovMap[y, x] == actor.game.playerMonster.fov.id) {
					this.ShiftTile(lookAt, radius, currentDamage, currentEnergy);
					EventManager.TriggerEventOneArg("side effect", ((radius - 1) * 0.1f + 0.25f) * 2f);
				} else {
					Actor target = level.ActorAt(lookAt);
					if ((target != null) && (currentDamage > 0)) {
						ShakePoorSoul(target, currentDamage, currentEnergy);
					}
				}
			}
		}
		return Succeed();
	}
	
	public void ShiftTile (Vector3 pos, int tiles, int damage, int energy) {
		actor.game.level.animationHelper.StartCoroutine(this.StartCellShaking(pos, tiles, damage, energy));
	}
	
	private IEnumerator StartCellShaking (Vector3 pos, int tiles, int damage, int energy) {
		// Outer rings wait 0.1 seconds per radius, and the amplitude shrinks as 0.25 divided by
		// the radius, with a random sign.
		if (tiles > 1) {
			yield return new WaitForSeconds(0.1f * tiles);
		}
		Level level = actor.game.level;
		float amplitude = 0.25f / tiles;
		if (Random.value < 0.5f) {
			amplitude = -amplitude;
		}
		CellShake cellShake = MonoBehaviour.Instantiate(
			this.cellShakePrefab, pos, Quaternion.identity
		).GetComponent<CellShake>();
		cellShake.Init(level, amplitude, () => {
			// The actor is looked up when the animation finishes, so whoever stands there then is
			// hit.
			Actor target = level.ActorAt(pos);
			if ((target != null) && (damage > 0)) {
				ShakePoorSoul(target, damage, energy);
			}
		});
	}

	private void ShakePoorSoul (Actor soul, int damage, int energy) {
		Attack shakeAttack = new Attack(damage, Attack.MAX_TO_HIT);
		shakeAttack.Perform(this, actor, soul);
		// Energy is drained after the attack, even if the attack missed.
		soul.energy.Spend(energy);
	}
}
