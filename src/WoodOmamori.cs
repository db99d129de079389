/*
 * Equipment that multiplies the actor's hunger factor by the modifier on equip and divides it back
 * on unequip. With 0.5, a factor of 2 becomes 1 and then 2 again. A factor of zero or below is
 * left alone.
 */
using UnityEngine;

public class WoodOmamori : Equippable
{
    public float hungerFactorModifier = 0.5f;

    protected override void OnEquipped(Actor actor)
    {
        Hunger hunger = actor.GetComponent<Hunger>();

        if (hunger.hungerFactor > 0)
        {
            hunger.hungerFactor *= hungerFactorModifier;
        }
    }

    protected override void OnUnEquipped(Actor actor)
    {
        Hunger hunger = actor.GetComponent<Hunger>();

        if (hunger.hungerFactor > 0)
        {
            hunger.hungerFactor /= hungerFactorModifier;
        }
    }
}
