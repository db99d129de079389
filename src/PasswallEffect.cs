/// <summary>
/// The actor can stand in and walk through walls.
/// </summary>
public class PasswallEffect : StatusEffect {
    public override void Apply(bool restored) {
        base.Apply(restored);
        actor.traversability.outerWalls = true;
    }

    public override void UnApply(bool restored) {
        base.UnApply(restored);
        actor.traversability.outerWalls = false;
    }
}
