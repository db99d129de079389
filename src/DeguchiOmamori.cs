/*
 * Turns the static Visibility.stairscience flag on when equipped and off when unequipped,
 * whichever actor is passed.
 */
using UnityEngine;

/// <summary>
/// Allows viewing hidden stairs.
/// </summary>
public class DeguchiOmamori : Equippable
{
    protected override void OnEquipped(Actor actor)
    {
        Visibility.stairscience = true;
    }

    protected override void OnUnEquipped(Actor actor)
    {
        Visibility.stairscience = false;
    }
}
