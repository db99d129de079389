/*
 * Raises the actor's maximum SP by bonusSp and its MpRegen basic rate by bonusSpRegen when
 * equipped. It reverses both by the same amounts when unequipped.
 */
using UnityEngine;

/// <summary>
/// Adds bonus SP (and increased recovery rate).
/// </summary>
public class MoonOmamori : Equippable
{
    public int bonusSp = 5;
    public float bonusSpRegen = .04f;

    protected override void OnEquipped(Actor actor)
    {
        actor.stats.sp.ChangeMax(bonusSp, false);
        // The actor must carry an MpRegen component.
        actor.GetComponent<MpRegen>().basicRate += bonusSpRegen;
    }

    protected override void OnUnEquipped(Actor actor)
    {
        actor.stats.sp.ChangeMax(-bonusSp, false);
        actor.GetComponent<MpRegen>().basicRate -= bonusSpRegen;
    }

}
