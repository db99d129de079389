/*
 * Thorny shrubs that hurt any occupant without shrub affinity when EffectSomething runs. The
 * damage is reduced by armour, and a separate message is used when nothing gets through. The sound
 * and the log happen only if the player can see the victim. Like the other kodama effects, it
 * finishes when the actor at creatorActorIndex dies.
 */
using System.Collections.Generic;
using UnityEngine;

public class KodamaShrub : Effect {
    public AudioClip sfx;

    public Dice damage;

    public KodamaShrub() {
    }

    public override void Init(Actor creator, Level level) {
        base.Init(creator, level);
        // With the parameterless Init, damage is new Dice(1, 3).
        damage = new Dice(1, 3);
    }

    public void Init(Actor creator, Dice damage, Level level) {
        base.Init(creator, level);
        this.damage = damage;
    }

    protected override void EffectSomething() {
        Actor occupant = level.ActorAt(transform.position);
        if (occupant != null && !occupant.status.hasShrubsAffinity) {
            // Armour is subtracted and the result is clamped at 0. Example: a roll of 2 against
            // armour 3 gives 0, which picks the zero-damage message.
            int inflictedDamage = Mathf.Max(0, damage.Roll() - occupant.stats.Armour());
            string message = "shrubs_effect";
            if (inflictedDamage == 0) {
                message = "shrubs_effect_zero_damage";
            }
            // TakeDamage is called even when the damage is 0.
            occupant.TakeDamage(null, creator, inflictedDamage);
            if (occupant.visibility.playerVisible) {
                // The sound is played without a null check, so sfx should be assigned in the
                // inspector.
                EventManager.TriggerEventOneArg("play sfx", sfx);
                string channel = "log";
                Dictionary<string, object> dict = new Dictionary<string, object>();
                dict.Add("message", LocalizationManager.instance.GetLocalizedValue(message));
                dict.Add("_subject", occupant.GetName());
                dict.Add("case_subject", 4);
                dict.Add("_damage", inflictedDamage.ToString());
                dict.Add("_unitOfDamage", RussianHorror.GetPlural(inflictedDamage, LocalizationManager.instance.GetLocalizedValue("points_label")));
                dict.Add("isPlayer", occupant.brain.IsPlayer());
                EventManager.TriggerEvent(channel, dict);
            }
        }
    }

    public override void SaveToDictionary(Dictionary<string, object> dict) {
        dict.Add("damage", damage);
    }

    public override void RestoreFromDictionary(Dictionary<string, object> dict) {
        damage = (Dice) dict["damage"];
    }

    /// <summary>
    /// The "died" listener is active only while the component is enabled.
    /// </summary>
    void OnEnable() {
        EventManager.StartListeningOneArg("died", SummonerDeathListener);
    }

    void OnDisable() {
        EventManager.StopListeningOneArg("died", SummonerDeathListener);
    }

    /// <summary>
    /// The effect finishes when the dead actor's index matches creatorActorIndex.
    /// </summary>
    void SummonerDeathListener(object actorIndex) {
        if (creatorActorIndex == (int) actorIndex) {
            OnFinish();
        }
    }
}
