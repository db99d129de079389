/*
 * Raises and lowers the actor's maximum HP by bonusHp when equipped and unequipped. The regen
 * bonus is added or removed only while HpRegen's basicRate is above zero, so an actor without
 * natural regeneration gains none.
 */
using UnityEngine;

/// <summary>
/// Adds bonus HP, and increased recovery.
/// </summary>
public class SunOmamori : Equippable
{
    public int bonusHp = 5;
    public float bonusHpRegen = .04f;

    protected override void OnEquipped(Actor actor)
    {
        actor.stats.hp.ChangeMax(bonusHp, false);
        HpRegen regen = actor.GetComponent<HpRegen>();
        if (regen.basicRate > 0f)
        {
            regen.basicRate += bonusHpRegen;
        }
    }

    protected override void OnUnEquipped(Actor actor)
    {
        actor.stats.hp.ChangeMax(-bonusHp, false);
        HpRegen regen = actor.GetComponent<HpRegen>();
        if (regen.basicRate > 0f)
        {
            regen.basicRate -= bonusHpRegen;
        }
    }
}
