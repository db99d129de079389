/*
 * Hurts a sleeping actor each turn by a rolled amount and ends once it wakes or is hit. The roll
 * is kept for the per-turn log, and the dice are saved with the effect.
 */
using System.Collections.Generic;


public class Nightmares : StatusEffect
{
    Dice damage;

    int thisTurnDamage;
    
    public void Init(int duration)
    {
        base.Init(null, duration);
        damage = new Dice(1, 3);
    }

    public void Init(Actor creator, Dice damage,  int duration)
    {
        base.Init(creator, duration);
        this.damage = damage;
    }
    
    public override void ProcessTurn()
    {
        // Rolled and stored, so GetPerTurnLog reports the amount passed to OnDamaged.
        thisTurnDamage = damage.Roll();

        base.ProcessTurn();

        // Damage goes through OnDamaged with no attacker or source, not TakeDamage as in
        // DamageEachTurn.
        actor.OnDamaged(null, null, thisTurnDamage);

        // Checked after the damage, so the turn the actor is found awake still deals a tick; the
        // effect lasts only while the actor sleeps.
        if (!actor.status.isAsleep)
        {
            CancelledListener();
        }
    }

    public void OnDefend(Attack attack)
    {
        // Only a hit, with toHit above evasion, ends the effect.
        if (attack.toHit > attack.evasion)
        {
            CancelledListener();
        }
    }
    
    public override Dictionary<string, object> GetLog()
    {
        var dictionary = base.GetLog();
        // Both the start and end messages use the Unlucky case for the subject.
        dictionary.Add("case_subject", (int) Actor.CaseType.Unlucky);

        return dictionary;
    }

    public override Dictionary<string, object> GetFinishedLog()
    {
        var dictionary = base.GetFinishedLog();
        dictionary.Add("case_subject", (int) Actor.CaseType.Unlucky);

        return dictionary;
    }

    public override Dictionary<string, object> GetPerTurnLog()
    {
        var dictionary = new Dictionary<string, object>();
        dictionary.Add("message", LocalizationManager.instance.GetLocalizedValue("nightmares_each_turn"));
        dictionary.Add("_subject", actor.GetName());
        dictionary.Add("_damage", thisTurnDamage.ToString());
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
