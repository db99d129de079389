/*
 * Raises the actor's armour and changes its speed for the number of turns given to Init. Apply
 * adds the two amounts and UnApply subtracts the same ones, so the effect removes what it added.
 * Both amounts are saved and loaded by key.
 */
using System.Collections.Generic;

/// <summary>
/// Guard stance: extra armour and a speed change for the duration.
/// </summary>
public class Protected : StatusEffect {
    int extraAc;
    int speed;

    public void Init(int extraAc, int speed, int turns) {
        base.Init(null, turns);
        this.extraAc = extraAc;
        this.speed = speed;
    }

    public override void Apply(bool restored) {
        base.Apply(restored);
        if (!restored) {
            // With extraAc 3 and speed -2, bonusArmour goes up 3 and bonusSpeed down 2. An Apply
            // and UnApply called with the same restored value leave the stats unchanged.
            actor.stats.bonusArmour += extraAc;
            actor.stats.bonusSpeed += speed;
        }
    }

    public override void UnApply(bool restored) {
        base.UnApply(restored);
        if (!restored) {
            actor.stats.bonusArmour -= extraAc;
            actor.stats.bonusSpeed -= speed;
        }
    }

    public override void SaveToDictionary(Dictionary<string, object> dictionary) {
        base.SaveToDictionary(dictionary);
        dictionary.Add("extraAc", extraAc);
        dictionary.Add("speed", speed);
    }

    public override void LoadFromDictionary(Dictionary<string, object> dictionary) {
        base.LoadFromDictionary(dictionary);
        // The keys match SaveToDictionary. A missing key makes the indexer throw.
        extraAc = (int) dictionary["extraAc"];
        speed = (int) dictionary["speed"];
    }
}
