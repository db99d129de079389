using System.Collections.Generic;

/// <summary>
/// The actor gathers power and can only rest. On the last turn of the charge the charged action is
/// queued through the ability's Charging component.
/// </summary>
public class ChargingAbility : StatusEffect {
    int actionIndex;

    public void Init(Actor actor, int actionIndex, int turns) {
        base.Init(actor, turns);
        this.actionIndex = actionIndex;
    }

    public override void Apply(bool restored) {
        base.Apply(restored);
        actor.status.isObject = true;
    }

    public override void ProcessTurn() {
        base.ProcessTurn();
        if (duration == 1) {
            actor.GetComponentInChildren<Charging>().ChargingComplete(actionIndex);
        }
    }

    public override void UnApply(bool restored) {
        base.UnApply(restored);
        actor.status.isObject = false;
    }

    public override void SaveToDictionary(Dictionary<string, object> dictionary) {
        base.SaveToDictionary(dictionary);
        dictionary.Add("actionIndex", actionIndex);
    }

    public override void LoadFromDictionary(Dictionary<string, object> dictionary) {
        base.LoadFromDictionary(dictionary);
        actionIndex = (int) dictionary["actionIndex"];
    }
}
