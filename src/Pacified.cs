/// <summary>
/// Bound hands: the actor cannot attack in melee.
/// </summary>
public class Pacified : StatusEffect {
    public override void Apply(bool restored) {
        base.Apply(restored);
        actor.status.canMelee = false;
    }

    /// <summary>
    /// Melee comes back only when no other effect still forbids it.
    /// </summary>
    public override void UnApply(bool restored) {
        base.UnApply(restored);
        ActiveEffects effects = actor.GetComponent<ActiveEffects>();
        if (!effects.UnderEffect(StatusEffectIndex.PACIFIED) && !effects.UnderEffect(StatusEffectIndex.VAPORIZED)) {
            actor.status.canMelee = true;
        }
    }
}
