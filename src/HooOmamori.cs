/*
 * Adds a HooDeath component to the actor when equipped, and destroys that component when
 * unequipped.
 */
using UnityEngine;

public class HooOmamori : Equippable
{
    protected override void OnEquipped(Actor actor)
    {
        actor.gameObject.AddComponent<HooDeath>();
    }

    protected override void OnUnEquipped(Actor actor)
    {
        Destroy(actor.GetComponent<HooDeath>());
    }
}
