/*
 * Grants immunity to ground effects and spider webs when equipped. When unequipped, it builds a
 * temporary instance of the actor's yokai type and copies both flags from it, so innate immunities
 * survive. It then destroys that instance.
 */
using UnityEngine;

/// <summary>
/// Gives immunity to webs, mushrooms, and traps.
/// </summary>
public class SoulOmamori : Equippable
{
    protected override void OnEquipped(Actor actor)
    {
        actor.status.isImmuneToGroundEffects = true;
        actor.status.isImmuneToSpiderWeb = true;
    }

    protected override void OnUnEquipped(Actor actor)
    {
        Actor prefab = YokaiIndex.MakeYokai(actor.yokaiIndex);
        actor.status.isImmuneToGroundEffects = prefab.status.isImmuneToGroundEffects;
        actor.status.isImmuneToSpiderWeb = prefab.status.isImmuneToSpiderWeb;

        GameObject.Destroy(prefab.gameObject);
    }
}
