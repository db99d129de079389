/*
 * Chooses a fight action from hamstring, lingchi, medicine and tatsumaki in that order. The two
 * melee moves require adjacency, while the other two depend on the actor's own state.
 */
using UnityEngine;

public class KamaitachiBrain : MonsterBrain
{
	public override IAction GetInFightAction(Actor target)
	{
		float distance = Vector3.Distance(actor.transform.position, target.transform.position);

		HamstringAnimated hamstring = (HamstringAnimated) actionPool.GetAction(AbilityIndex.HAMSTRING);

		// Hamstring is used only on a target that can still move; an immobile adjacent target gets
		// lingchi instead.
		if (distance == 1 && target.status.canMove && hamstring.CanPerform(actor))
		{
			hamstring.Init(TargetingPart.NOT_NEEDED);

			return hamstring;
		}

		LingchiAnimated lingchi = (LingchiAnimated) actionPool.GetAction(AbilityIndex.LINGCHI);

		if (distance == 1 && lingchi.CanPerform(actor))
		{
			lingchi.Init(TargetingPart.NOT_NEEDED);

			return lingchi;
		}

		MedicineAnimated medicine = (MedicineAnimated) actionPool.GetAction(AbilityIndex.MEDICINE);

		if (medicine.CanPerform(actor))
		{
			// Medicine is used below half HP, or from ability level 2 upward whenever any negative
			// status effect is active.
			if (actor.stats.hp.currentValue < actor.stats.hp.maximumValue / 2 || (medicine.ability.level > 1 && activeEffects.UnderNegativeStatusEffects()))
			{
				medicine.Init(null);

				return medicine;
			}
		}

		TatsumakiAnimated tatsumaki = (TatsumakiAnimated) actionPool.GetAction(AbilityIndex.TATSUMAKI);

		if (tatsumaki.CanPerform(actor))
		{
			// Tatsumaki is used when not hasted, or when the target is within 2 tiles even while
			// hasted.
			if (!activeEffects.UnderEffect(StatusEffectIndex.HASTED) || distance < 2)
			{
				tatsumaki.Init(null);

				return tatsumaki;
			}
		}

		return null;
	}
}
