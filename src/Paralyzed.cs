/// <summary>
/// The actor cannot move.
/// </summary>
public class Paralyzed : StatusEffect {
    public override void Apply(bool restored) {
        base.Apply(restored);
        actor.status.canMove = false;
    }

    /// <summary>
    /// Other effects also lock movement, so the actor moves again only when none remain.
    /// </summary>
    public override void UnApply(bool restored) {
        base.UnApply(restored);
        ActiveEffects effects = actor.GetComponent<ActiveEffects>();
        if (!effects.UnderEffect(StatusEffectIndex.IMMOBILIZED) &&
            !effects.UnderEffect(StatusEffectIndex.PARALYZED) &&
            !effects.UnderEffect(StatusEffectIndex.LATERNIZED) &&
            !effects.UnderEffect(StatusEffectIndex.UMBRELLIZED)) {
            actor.status.canMove = true;
        }
    }
}
