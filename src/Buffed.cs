/*
 * Raises the actor's bonus damage and armour by fixed amounts while the effect lasts, and takes
 * the same amounts off when it ends. Both amounts are saved and loaded under their own keys.
 */
using System.Collections.Generic;

/// <summary>
/// A blessing: bonus damage and bonus armour for the duration.
/// </summary>
public class Buffed : StatusEffect {
    int bonusDamage;
    int bonusArmour;

    public void Init(int bonusDamage, int bonusArmour, int duration) {
        base.Init(null, duration);
        this.bonusDamage = bonusDamage;
        this.bonusArmour = bonusArmour;
    }

    public override void Apply(bool restored) {
        base.Apply(restored);
        // Apply and UnApply both test restored, so a restored effect neither adds nor subtracts
        // the bonuses.
        if (!restored) {
            actor.stats.bonusDamage += bonusDamage;
            actor.stats.bonusArmour += bonusArmour;
        }
    }

    public override void UnApply(bool restored) {
        base.UnApply(restored);
        if (!restored) {
            actor.stats.bonusDamage -= bonusDamage;
            actor.stats.bonusArmour -= bonusArmour;
        }
    }

    public override void SaveToDictionary(Dictionary<string, object> dictionary) {
        base.SaveToDictionary(dictionary);
        // Dictionary.Add throws on a key already present, so these keys must differ from any the
        // base writes.
        dictionary.Add("bonusDamage", bonusDamage);
        dictionary.Add("bonusArmour", bonusArmour);
    }

    public override void LoadFromDictionary(Dictionary<string, object> dictionary) {
        base.LoadFromDictionary(dictionary);
        // The keys must match SaveToDictionary, and the unboxing cast needs an int.
        bonusDamage = (int) dictionary["bonusDamage"];
        bonusArmour = (int) dictionary["bonusArmour"];
    }
}
