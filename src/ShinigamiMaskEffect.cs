/// <summary>
/// At death's door: while it lasts the actor cannot die, and a killing blow leaves it at 1 HP.
/// </summary>
public class ShinigamiMaskEffect : StatusEffect {
    public override void Apply(bool restored) {
        base.Apply(restored);
        actor.status.canDie = false;
    }

    public override void UnApply(bool restored) {
        base.UnApply(restored);
        actor.status.canDie = true;
    }
}
