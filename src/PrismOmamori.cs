/*
 * When equipped, replaces any Iron Maiden effect on the actor with a new one initialised with
 * damageReflected and 0. The new effect is added through AddStatusEffectForPainOmamori. When
 * unequipped, it removes that effect and refreshes the actor's effects.
 */
using UnityEngine;

/// <summary>
/// Casts "reflect damage" (Iron maiden) on its owner when equipped
/// </summary>
public class PrismOmamori : Equippable
{
    public float damageReflected;

    protected override void OnEquipped(Actor actor)
    {
        ActiveEffects effects = actor.GetComponent<ActiveEffects>();
        // Removing first leaves a single Iron Maiden, replacing one from any source.
        effects.RemoveStatusEffect(StatusEffectIndex.IRON_MAIDEN);

        IronMaidenEffect ironMaiden = (IronMaidenEffect)StatusEffectIndex.MakeStatusEffect(StatusEffectIndex.IRON_MAIDEN);
        ironMaiden.Init(damageReflected, 0);

        effects.AddStatusEffectForPainOmamori(ironMaiden);
    }

    protected override void OnUnEquipped(Actor actor)
    {
        ActiveEffects effects = actor.GetComponent<ActiveEffects>();
        effects.RemoveStatusEffect(StatusEffectIndex.IRON_MAIDEN);
        effects.UpdateEffects();
    }
}
