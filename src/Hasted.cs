/*
 * Speeds the actor up and makes it hungrier while active, reversing each change on removal.
 */
using System.Collections.Generic;

public class Hasted : StatusEffect
{
    public int caloriesPerTurn;

    public override void Apply(bool restored)
    {
        base.Apply(restored);
        
        if (!restored)
        {
            // Besides +100 speed, the actor gets one action's worth of energy at once, and its
            // hunger rate rises by caloriesPerTurn, which is set on the component and saved.
            // UnApply takes all three back under the same fresh-application test.
            actor.stats.bonusSpeed += 100;
            actor.energy.energy += Energy.ACTION_COST;
            actor.GetComponent<Hunger>().baseHungerRate += caloriesPerTurn;
        }
    }

    public override void UnApply(bool restored)
    {
        base.UnApply(restored);
        
        if (!restored)
        {
            actor.stats.bonusSpeed -= 100;
            actor.energy.energy -= Energy.ACTION_COST;
            actor.GetComponent<Hunger>().baseHungerRate -= caloriesPerTurn;
        }
    }

    public override void SaveToDictionary(Dictionary<string, object> dictionary)
    {
        base.SaveToDictionary(dictionary);
        dictionary.Add("caloriesPerTurn", caloriesPerTurn);
    }

    public override void LoadFromDictionary(Dictionary<string, object> dictionary)
    {
        base.LoadFromDictionary(dictionary);
        caloriesPerTurn = (int) dictionary["caloriesPerTurn"];
    }
}
