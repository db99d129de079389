/*
 * Burns whoever stands on the cell when EffectSomething runs: it rolls the damage dice, deals
 * physical level-effect damage and logs the hit only if the player can see the victim. The
 * lifeSpan and counter fields are inherited, so only their values are set and saved here.
 */
using System.Collections.Generic;
using UnityEngine;

public class FireCloud : Effect {
    Dice damage;

    public FireCloud() {
    }

    /// <summary>
    /// The parameterless tuning gives a lifespan of 3 and Dice.d11 damage.
    /// </summary>
    public override void Init(Actor creator, Level level) {
        base.Init(creator, level);
        lifeSpan = 3;
        damage = Dice.d11;
    }

    public void Init(Actor creator, int lifeSpan, Dice damage, Level level) {
        base.Init(creator, level);
        this.lifeSpan = lifeSpan;
        this.damage = damage;
    }

    protected override void EffectSomething() {
        Actor occupant = level.ActorAt(transform.position);
        if (occupant != null) {
            int inflictedDamage = damage.Roll();
            // The first argument is null and creator is passed as the source, so the damage is
            // credited to whoever made the cloud.
            occupant.TakeDamage(null, creator, inflictedDamage, Attack.DamageType.Physical, Attack.DamageSource.LevelEffectDamage);
            if (occupant.visibility.playerVisible) {
                string channel = "log";
                Dictionary<string, object> dict = new Dictionary<string, object>();
                dict.Add("message", LocalizationManager.instance.GetLocalizedValue("fire_effect"));
                dict.Add("_subject", occupant.GetName());
                dict.Add("_damage", inflictedDamage.ToString());
                // The rolled number goes to RussianHorror.GetPlural together with the localized
                // points label, so the unit word follows the damage value.
                dict.Add("_unitOfDamage", RussianHorror.GetPlural(inflictedDamage, LocalizationManager.instance.GetLocalizedValue("points_label")));
                dict.Add("case_subject", 4);
                dict.Add("isPlayer", occupant.brain.IsPlayer());
                EventManager.TriggerEvent(channel, dict);
            }
        }
    }

    /// <summary>
    /// The key "life span" contains a space and must match the one in RestoreFromDictionary. The
    /// inherited counter is saved too, so a restored cloud goes on from where it was.
    /// </summary>
    public override void SaveToDictionary(Dictionary<string, object> dict) {
        dict.Add("life span", lifeSpan);
        dict.Add("counter", counter);
        dict.Add("damage", damage);
    }

    public override void RestoreFromDictionary(Dictionary<string, object> dict) {
        lifeSpan = (int) dict["life span"];
        counter = (int) dict["counter"];
        damage = (Dice) dict["damage"];
    }
}
