/*
 * Adds bonusToArmour (default 2) to the actor when equipped and subtracts it when unequipped, so
 * the value must not change in between.
 */
using UnityEngine;

/// <summary>
/// Adds bonus armour
/// </summary>
public class MetalOmamori : Equippable
{
    public int bonusToArmour = 2;

    protected override void OnEquipped(Actor actor)
    {
        actor.stats.bonusArmour += bonusToArmour;
    }

    protected override void OnUnEquipped(Actor actor)
    {
        actor.stats.bonusArmour -= bonusToArmour;
    }
}
