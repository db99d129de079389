/*
 * Raises the actor's chance to resist negative effects by 0.5 when equipped, and subtracts the
 * same 0.5 when unequipped.
 */
using UnityEngine;

/// <summary>
/// Adds 50% status effect resistance.
/// </summary>
public class AllPurposeOmamori : Equippable
{
    protected override void OnEquipped(Actor actor)
    {
        actor.GetComponent<ActiveEffects>().chanceToResistNegativeEffects += .5f;
    }

    protected override void OnUnEquipped(Actor actor)
    {
        actor.GetComponent<ActiveEffects>().chanceToResistNegativeEffects -= .5f;
    }
}
