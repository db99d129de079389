/*
 * Raises the chance, kept on ActiveEffects, that the actor resists negative effects, and lowers it
 * again on removal.
 */
using System.Collections.Generic;


public class LiverPowderEffect : StatusEffect
{

    private float chanceToResistNegativeEffects;

    public void Init(float chanceToResistNegativeEffects, int duration)
    {
        base.Init(null, duration);
        this.chanceToResistNegativeEffects = chanceToResistNegativeEffects;
    }

    public override void Apply(bool restored)
    {
        base.Apply(restored);
        // Unlike the stat effects, this runs on every Apply including restored ones, and UnApply
        // always subtracts the same amount; for example 0.25 added here is taken off there.
        actor.GetComponent<ActiveEffects>().chanceToResistNegativeEffects += chanceToResistNegativeEffects;
    }

    public override void UnApply(bool restored)
    {
        base.UnApply(restored);
        actor.GetComponent<ActiveEffects>().chanceToResistNegativeEffects -= chanceToResistNegativeEffects;
    }

    public override void SaveToDictionary(Dictionary<string, object> dictionary)
    {
        base.SaveToDictionary(dictionary);
        dictionary.Add("chanceToResistNegativeEffects", chanceToResistNegativeEffects);
    }

    public override void LoadFromDictionary(Dictionary<string, object> dictionary)
    {
        base.LoadFromDictionary(dictionary);
        chanceToResistNegativeEffects = (float) dictionary["chanceToResistNegativeEffects"];
    }
}
