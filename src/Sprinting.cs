using System.Collections.Generic;

/// <summary>
/// Steps cost movementSpeedMultiplier times less and damage is multiplied by damageMultiplier.
/// </summary>
public class Sprinting : StatusEffect {
    float movementSpeedMultiplier;
    int damageMultiplier;
    int movementCostCut;

    public void Init(float movementSpeedMultiplier, int damageMultiplier, int turns) {
        base.Init(null, turns);
        this.movementSpeedMultiplier = movementSpeedMultiplier;
        this.damageMultiplier = damageMultiplier;
    }

    /// <summary>
    /// The step cost itself is lowered, since that is what a walk costs. For example 200 with a
    /// multiplier of 2 becomes 100, and the cut of 100 is kept to give back.
    /// </summary>
    public override void Apply(bool restored) {
        base.Apply(restored);
        if (!restored) {
            int movementCost = actor.stats.movementCost;
            movementCostCut = movementCost - (int) (movementCost / movementSpeedMultiplier);
            actor.stats.movementCost -= movementCostCut;
            actor.stats.damageMultiplier *= damageMultiplier;
        }
    }

    public override void UnApply(bool restored) {
        base.UnApply(restored);
        if (!restored) {
            actor.stats.movementCost += movementCostCut;
            actor.stats.damageMultiplier /= damageMultiplier;
        }
    }

    public override void SaveToDictionary(Dictionary<string, object> dictionary) {
        base.SaveToDictionary(dictionary);
        dictionary.Add("movementSpeedMultiplier", movementSpeedMultiplier);
        dictionary.Add("damageMultiplier", damageMultiplier);
        dictionary.Add("movementCostCut", movementCostCut);
    }

    public override void LoadFromDictionary(Dictionary<string, object> dictionary) {
        base.LoadFromDictionary(dictionary);
        movementSpeedMultiplier = (float) dictionary["movementSpeedMultiplier"];
        damageMultiplier = (int) dictionary["damageMultiplier"];
        movementCostCut = (int) dictionary["movementCostCut"];
    }
}
