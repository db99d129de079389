/*
 * Unity component that builds a Shake from the per-level arrays, with scaling enabled at max
 * level. It fills the description with the damage and the base energy expressed as a number of
 * action costs.
 */
using UnityEngine;

public class ShakeAnimated : AbilityAction {

	private const string CLIP_NAME = "Shake";
	
	public Dice[] baseDamage;
	public int[] baseEnergy;
	public float[] damageLoss;
	public float[] energyLoss;
	public GameObject cellShakePrefab;

	public ShakeAnimated () {
	}
	
	public override void Init (params object[] args) {
		this.action = new Shake(
			this.cellShakePrefab, this.baseDamage[ability.level], this.baseEnergy[ability.level],
			this.damageLoss[ability.level], this.energyLoss[ability.level], ability.level == Ability.MAX_LEVEL,
			FindActionDuration(CLIP_NAME)
		);
	}
	
	public override string FillInTheBlanks (string description, int index) {
		return string.Format(description, this.baseDamage[index].AsString(), this.baseEnergy[index] / Energy.ACTION_COST);
	}
}
