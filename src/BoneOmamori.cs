/*
 * Adds Attack.MAX_TO_HIT to the actor's bonusToHit when equipped, and subtracts the same amount
 * when unequipped.
 */
using UnityEngine;

/// <summary>
/// Adds bonus accuracy.
/// </summary>
public class BoneOmamori : Equippable
{
    protected override void OnEquipped(Actor actor)
    {
        actor.stats.bonusToHit += Attack.MAX_TO_HIT;
    }

    protected override void OnUnEquipped(Actor actor)
    {
        actor.stats.bonusToHit -= Attack.MAX_TO_HIT;
    }
}
