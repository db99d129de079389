/*
 * Lowers the actor's maximum hp and sp by a set amount while active and gives it back on removal;
 * the amount defaults to 3 and is saved with the effect.
 */
using System.Collections.Generic;

public class Cursed : StatusEffect
{
    int magnitute;

    public override void Init(Actor creator, int duration)
    {
        base.Init(creator, duration);
        magnitute = 3;
    }

    /// <summary>
    /// Overload for callers that set the amount; the two-argument Init always uses 3.
    /// </summary>
    public void Init(Actor creator, int magnitute, int duration)
    {
        base.Init(creator, duration);
        this.magnitute = magnitute;
    }
    
    public override void Apply(bool restored)
    {
        base.Apply(restored);

        // Only a fresh application changes the maxima, and UnApply uses the same test, so each
        // reduction is reversed once. Example: magnitute 3 calls ChangeMax(-3) on hp and sp here
        // and ChangeMax(3) on removal.
        if (!restored)
        {
            actor.stats.hp.ChangeMax(-magnitute);
            actor.stats.sp.ChangeMax(-magnitute);
        }
    }


    public override void UnApply(bool restored)
    {
        base.UnApply(restored);

        if (!restored)
        {
            actor.stats.hp.ChangeMax(magnitute);
            actor.stats.sp.ChangeMax(magnitute);
        }
    }

    public override Dictionary<string, object> GetLog()
    {
        var dictionary = base.GetLog();
        dictionary.Add("case_subject", (int) Actor.CaseType.Unlucky);

        return dictionary;
    }

    public override Dictionary<string, object> GetFinishedLog()
    {
        var dictionary = base.GetFinishedLog();
        dictionary.Add("case_subject", (int) Actor.CaseType.Damned);

        return dictionary;
    }

    public override void SaveToDictionary(Dictionary<string, object> dictionary)
    {
        base.SaveToDictionary(dictionary);
        dictionary.Add("magnitute", magnitute);
    }

    public override void LoadFromDictionary(Dictionary<string, object> dictionary)
    {
        base.LoadFromDictionary(dictionary);
        magnitute = (int) dictionary["magnitute"];
    }
}
