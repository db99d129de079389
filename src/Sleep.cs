/// <summary>
/// The actor sleeps: each of its turns is a rest until the sleep runs out or a hit wakes it.
/// </summary>
public class Sleep : StatusEffect {
    public override void Apply(bool restored) {
        base.Apply(restored);
        actor.status.isAsleep = true;
        // The brain plays a queued action before anything else, so the next turn is a rest.
        actor.brain.SetNextAction(RestAction.defaultRest);
    }

    public override void ProcessTurn() {
        base.ProcessTurn();
        actor.brain.SetNextAction(RestAction.defaultRest);
    }

    public void OnDefend(Attack attack) {
        // Only a hit wakes the sleeper, and it may act on its next turn.
        if (attack.toHit > attack.evasion) {
            CancelledListener();
            actor.brain.SetNextAction(null);
        }
    }

    public override void UnApply(bool restored) {
        base.UnApply(restored);
        actor.status.isAsleep = false;
        actor.brain.SetNextAction(null);
    }
}
