/// <summary>
/// Bound head: the actor cannot use its special abilities.
/// </summary>
public class Silenced : StatusEffect {
    public override void Apply(bool restored) {
        base.Apply(restored);
        actor.status.canSpecial = false;
    }

    public override void UnApply(bool restored) {
        base.UnApply(restored);
        if (!actor.GetComponent<ActiveEffects>().UnderEffect(StatusEffectIndex.SILENCED)) {
            actor.status.canSpecial = true;
        }
    }
}
