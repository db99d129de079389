/*
 * Raises armour and damage while active and takes the bonuses back on removal; both values are
 * saved with the effect.
 */
using System.Collections.Generic;


public class Inebriated : StatusEffect
{

    int bonusDamage;
    int bonusArmour;

    public void Init(int bonusDamage, int bonusArmour, int duration)
    {
        base.Init(null, duration);
        this.bonusDamage = bonusDamage;
        this.bonusArmour = bonusArmour;
    }

    public override void Apply(bool restored)
    {
        base.Apply(restored);

        // Only a fresh application adds the bonuses. Example: bonusDamage 2 raises
        // stats.bonusDamage by 2 here, and UnApply lowers it by 2 under the same test.
        if (!restored)
        {
            actor.stats.bonusArmour += bonusArmour;
            actor.stats.bonusDamage += bonusDamage;
        }
    }

    public override void UnApply(bool restored)
    {
        base.UnApply(restored);

        if (!restored)
        {
            actor.stats.bonusArmour -= bonusArmour;
            actor.stats.bonusDamage -= bonusDamage;
        }
    }

    public override void SaveToDictionary(Dictionary<string, object> dictionary)
    {
        base.SaveToDictionary(dictionary);
        dictionary.Add("bonusArmour", bonusArmour);
        dictionary.Add("bonusDamage", bonusDamage);
    }

    public override void LoadFromDictionary(Dictionary<string, object> dictionary)
    {
        base.LoadFromDictionary(dictionary);
        bonusArmour = (int) dictionary["bonusArmour"];
        bonusDamage = (int) dictionary["bonusDamage"];
    }
}
