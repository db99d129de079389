/*
 * Deals rolled damage to the actor each turn, credited to the effect's creator, and reports the
 * amount through a localized per-turn log line.
 */
using System.Collections.Generic;


public class DamageEachTurn : StatusEffect
{
    public string what;
    public string whatKey;
    Dice damage;

    int thisTurnDamage;

    public void Init(int duration)
    {
        // No creator is recorded here, so the damage has no source actor.
        base.Init(null, duration);
        damage = new Dice(1, 2);
    }

    public void Init(Actor creator, Dice damage,  int duration)
    {
        base.Init(creator, duration);
        this.damage = damage;
    }
    
    public override void ProcessTurn()
    {
        // Rolled and kept in a field, so GetPerTurnLog reports the same number that is passed to
        // TakeDamage.
        thisTurnDamage = damage.Roll();

        base.ProcessTurn();
        
        actor.TakeDamage(null, creator, thisTurnDamage);
    }

    public override Dictionary<string, object> GetPerTurnLog()
    {
        var dictionary = new Dictionary<string, object>();
        dictionary.Add("message", LocalizationManager.instance.GetLocalizedValue("damage_each_turn"));
        dictionary.Add("_subject", actor.GetName());
        // whatKey is the localization key for the source of the damage named in the message.
        dictionary.Add("_what", LocalizationManager.instance.GetLocalizedValue(whatKey));
        dictionary.Add("_damage", thisTurnDamage.ToString());
        // The plural form of the points label is chosen from the rolled amount.
        dictionary.Add("_unitOfDamage", 
            RussianHorror.GetPlural(thisTurnDamage, LocalizationManager.instance.GetLocalizedValue("points_label")));

        return dictionary;
    }

    public override void SaveToDictionary(Dictionary<string, object> dictionary)
    {
        base.SaveToDictionary(dictionary);
        dictionary.Add("damage", damage);
    }

    public override void LoadFromDictionary(Dictionary<string, object> dictionary)
    {
        base.LoadFromDictionary(dictionary);
        damage = (Dice) dictionary["damage"];
    }
}
