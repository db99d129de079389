/*
 * Heals the acting actor by `hp`, optionally removing status effects by calling
 * RemoveStatusEffects(true). When `scales` is set, the full ability scaling number is added to the
 * heal before it is applied.
 */
using UnityEngine;

public class Medicine : GarravexAction
{
	private int hp;
	private bool removeNegativeEffects;
    private bool scales;

	public Medicine(int hp,
                    bool removeNegativeEffects,
                    bool scales,
                    float duration)
	{
		this.hp = hp;
		this.removeNegativeEffects = removeNegativeEffects;
        this.scales = scales;
        this.duration = duration;
    }

	public override ActionResult OnPerform()
	{
        if (scales)
        {
            // This adds to the field itself rather than to a local, so the bonus stays in `hp`
            // afterwards.
            hp += actor.characterProgression.AbilityScalingNumber();
        }

        actor.stats.hp.Change(hp);

		if (removeNegativeEffects)
		{
			actor.GetComponent<ActiveEffects>().RemoveStatusEffects(true);
		}

		return Succeed();
	}
}
