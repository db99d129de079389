/*
 * Slows the actor and deals fixed damage each turn, credited to the creator. Defaults are 1 damage
 * and a speed change of -75; both values are saved with the effect.
 */
using System.Collections.Generic;


public class Freezing : StatusEffect
{
    public int damage;
    public int slowdown;

    public override void Init(Actor creator, int duration)
    {
        base.Init(creator, duration);
        damage = 1;
        // Negative, so adding it to bonusSpeed lowers speed: a bonusSpeed of 0 becomes -75 on
        // Apply and returns to 0 on UnApply.
        slowdown = -75;
    }

    public void Init(Actor creator, int damage, int slowdown, int duration)
    {
        base.Init(creator, duration);
        this.damage = damage;
        this.slowdown = slowdown;
    }

    public override void Apply(bool restored)
    {
        base.Apply(restored);

        // Only a fresh application changes speed; UnApply uses the same test to undo it.
        if (!restored)
        {
            actor.stats.bonusSpeed += slowdown;
        }
    }

    public override void UnApply(bool restored)
    {
        base.UnApply(restored);

        if (!restored)
        {
            actor.stats.bonusSpeed -= slowdown;
        }
    }

    public override void ProcessTurn()
    {
        base.ProcessTurn();
        // The same fixed amount every turn, credited to the creator, unlike the rolled damage of
        // DamageEachTurn.
        actor.TakeDamage(null, creator, damage);
    }

    public override Dictionary<string, object> GetPerTurnLog()
    {
        var dictionary = new Dictionary<string, object>();
        dictionary.Add("message", LocalizationManager.instance.GetLocalizedValue("freezing_each_turn"));
        dictionary.Add("_subject", actor.GetName());
        // The log shows the fixed damage, and the plural of the points label follows that number.
        dictionary.Add("_freezingDamage", damage.ToString());
        dictionary.Add("_unitOfDamage", 
            RussianHorror.GetPlural(damage, LocalizationManager.instance.GetLocalizedValue("points_label")));

        return dictionary;
    }

    public override void SaveToDictionary(Dictionary<string, object> dictionary)
    {
        base.SaveToDictionary(dictionary);
        dictionary.Add("damage", damage);
        dictionary.Add("slowdown", slowdown);
    }

    public override void LoadFromDictionary(Dictionary<string, object> dictionary)
    {
        base.LoadFromDictionary(dictionary);
        damage = (int) dictionary["damage"];
        slowdown = (int) dictionary["slowdown"];
    }
}
