using UnityEngine;

/// <summary>
/// Allows seeing everything within 16. Warning
/// some floors become useless with this.
/// </summary>
public class EarthOmamori : Equippable
{
    protected override void OnEquipped(Actor actor)
    {
        // A global static flag, switched off on unequip no matter who else set it.
        Visibility.omniscience = true;
    }

    protected override void OnUnEquipped(Actor actor)
    {
        Visibility.omniscience = false;
    }

}
