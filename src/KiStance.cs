/*
 * Puts a timed status effect from the MEDITATION index on the actor, carrying a spirit
 * regeneration bonus, an armour bonus and a turn count.
 */
using UnityEngine;

public class KiStance : GarravexAction
{
    private float spiritRegenBonus;
    private int armourBonus;
    private int turns;
    private bool scales;

    public KiStance(float spiritRegenBonus, int armourBonus, int turns, bool scales, float duration)
    {
        this.spiritRegenBonus = spiritRegenBonus;
        this.armourBonus = armourBonus;
        this.turns = turns;
        this.scales = scales;
        this.duration = duration;
    }

    public override ActionResult OnPerform()
    {
        // At the top level the progression number is added to both bonuses.
        if (scales) {
            int improvemet = actor.characterProgression.AbilityScalingNumber();
            armourBonus += improvemet;
            spiritRegenBonus += improvemet;
        }
        // The cast requires MakeStatusEffect to return a KiStanceEffect for this index.
        KiStanceEffect temporaryEffect = (KiStanceEffect) StatusEffectIndex.MakeStatusEffect (StatusEffectIndex.MEDITATION);
        temporaryEffect.Init (spiritRegenBonus, armourBonus, turns);
        actor.GetComponent<ActiveEffects> ().AddStatusEffect (temporaryEffect);
        return Succeed();
    }
}
