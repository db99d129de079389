using System.Collections.Generic;

/// <summary>
/// The actor has turned into an object, a lantern or an umbrella: it cannot move and only rests,
/// grows hungry caloriesPerTurn slower, and with an hpRestoreTime above 1 heals 1 HP every that
/// many turns. It has no duration; its brain or the player ends it.
/// </summary>
public class Objectified : StatusEffect {
    int hpRestoreTime;
    int caloriesPerTurn;
    int turns;

    public void Init(int hpRestoreTime, int caloriesPerTurn) {
        base.Init(null, 0);
        this.hpRestoreTime = hpRestoreTime;
        this.caloriesPerTurn = caloriesPerTurn;
    }

    public override void Apply(bool restored) {
        base.Apply(restored);
        actor.status.isObject = true;
        actor.status.canMove = false;
        if (!restored) {
            actor.GetComponent<Hunger>().baseHungerRate -= caloriesPerTurn;
        }
        // As with the nap, the player leaves the shape by cancelling stationary mode.
        if (actor.brain.IsPlayer()) {
            EventManager.TriggerEventNoArgs("stationary mode");
            EventManager.StartListeningNoArgs("stationary mode cancelled", CancelledListener);
        }
    }

    public override void ProcessTurn() {
        base.ProcessTurn();
        if (hpRestoreTime > 1 && ++turns % hpRestoreTime == 0) {
            actor.stats.hp.Change(1);
        }
    }

    public override void UnApply(bool restored) {
        base.UnApply(restored);
        ActiveEffects effects = actor.GetComponent<ActiveEffects>();
        actor.status.isObject = false;
        // Other effects also lock movement, so the actor moves again only when none remain.
        if (!effects.UnderEffect(StatusEffectIndex.IMMOBILIZED) &&
            !effects.UnderEffect(StatusEffectIndex.PARALYZED) &&
            !effects.UnderEffect(StatusEffectIndex.LATERNIZED) &&
            !effects.UnderEffect(StatusEffectIndex.UMBRELLIZED)) {
            actor.status.canMove = true;
        }
        if (!restored) {
            actor.GetComponent<Hunger>().baseHungerRate += caloriesPerTurn;
        }
        if (actor.brain.IsPlayer()) {
            EventManager.StopListeningNoArgs("stationary mode cancelled", CancelledListener);
            EventManager.TriggerEventNoArgs("cancel stationary mode");
        }
    }

    public override void SaveToDictionary(Dictionary<string, object> dictionary) {
        base.SaveToDictionary(dictionary);
        dictionary.Add("hpRestoreTime", hpRestoreTime);
        dictionary.Add("caloriesPerTurn", caloriesPerTurn);
    }

    public override void LoadFromDictionary(Dictionary<string, object> dictionary) {
        base.LoadFromDictionary(dictionary);
        hpRestoreTime = (int) dictionary["hpRestoreTime"];
        caloriesPerTurn = (int) dictionary["caloriesPerTurn"];
    }
}
