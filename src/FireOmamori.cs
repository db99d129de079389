/*
 * Adds bonusDamage (default 2) to the actor when equipped and subtracts it when unequipped, so the
 * value must not change while equipped.
 */
using UnityEngine;

/// <summary>
/// Adds bonus damage.
/// </summary>
public class FireOmamori : Equippable
{
    public int bonusDamage = 2;

    protected override void OnEquipped(Actor actor)
    {
        actor.stats.bonusDamage += bonusDamage;            
    }

    protected override void OnUnEquipped(Actor actor)
    {
        actor.stats.bonusDamage -= bonusDamage;
    }
}
