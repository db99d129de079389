/*
 * Lowers the bearer's bonusToHit by strength while applied and adds it back when undone; strength
 * is saved so that a loaded effect later gives back the same amount.
 */
using System.Collections.Generic;

/// <summary>
/// Dazzled by light: to-hit drops by the strength for the duration.
/// </summary>
public class Blinded : StatusEffect {
    int strength;

    public void Init(Actor creator, int strength, int duration) {
        base.Init(creator, duration);
        this.strength = strength;
    }

    public override void Apply(bool restored) {
        base.Apply(restored);
        // Restored calls skip the change, since the saved stats already carry it: with strength 2,
        // bonusToHit goes from 0 to -2 once, and ReApplyEffects leaves it at -2.
        if (!restored) {
            actor.stats.bonusToHit -= strength;
        }
    }

    public override void UnApply(bool restored) {
        base.UnApply(restored);
        if (!restored) {
            actor.stats.bonusToHit += strength;
        }
    }

    public override void SaveToDictionary(Dictionary<string, object> dictionary) {
        base.SaveToDictionary(dictionary);
        dictionary.Add("strength", strength);
    }

    public override void LoadFromDictionary(Dictionary<string, object> dictionary) {
        base.LoadFromDictionary(dictionary);
        strength = (int) dictionary["strength"];
    }
}
