/*
 * Grass that heals occupants with grass affinity when EffectSomething runs, but only while they
 * are below maximum hp, with a visible log line. It ends when its creator dies, through a "died"
 * listener that is active while the component is enabled.
 */
using System.Collections.Generic;
using UnityEngine;

public class KodamaGrass : Effect {
    public Dice healing; 

    public KodamaGrass() {
    }

    public override void Init(Actor creator, Level level) {
        base.Init(creator, level);
        // With the parameterless Init, healing is new Dice(1, 1).
        healing = new Dice(1, 1);
    }

    public void Init(Actor creator, Dice healing, Level level) {
        base.Init(creator, level);
        this.healing = healing;
    }

    protected override void EffectSomething() {
        Actor occupant = level.ActorAt(transform.position);
        // Actors at full hp are skipped, so no heal is rolled and nothing is logged.
        if (occupant != null && occupant.status.hasGrassAffinity && occupant.stats.hp.currentValue < occupant.stats.hp.maximumValue) {
            int restoredHp = healing.Roll();
            occupant.stats.hp.Change(restoredHp);
            if (occupant.visibility.playerVisible) {
                string channel = "log";
                Dictionary<string, object> dict = new Dictionary<string, object>();
                dict.Add("message", LocalizationManager.instance.GetLocalizedValue("healed_for"));
                dict.Add("_subject", occupant.GetName());
                dict.Add("_restoredHp", restoredHp.ToString());
                dict.Add("isPlayer", occupant.brain.IsPlayer());
                EventManager.TriggerEvent(channel, dict);
            }
        }
    }

    public override void SaveToDictionary(Dictionary<string, object> dict) {
        dict.Add("healing", healing);
    }

    public override void RestoreFromDictionary(Dictionary<string, object> dict) {
        healing = (Dice) dict["healing"];
    }

    /// <summary>
    /// The listener is added and removed as the component is enabled and disabled, so a disabled
    /// effect ignores deaths.
    /// </summary>
    void OnEnable() {
        EventManager.StartListeningOneArg("died", SummonerDeathListener);
    }

    void OnDisable() {
        EventManager.StopListeningOneArg("died", SummonerDeathListener);
    }

    /// <summary>
    /// The event argument is cast to int and compared with creatorActorIndex. Any other argument
    /// type makes the cast throw.
    /// </summary>
    void SummonerDeathListener(object actorIndex) {
        if (creatorActorIndex == (int) actorIndex) {
            OnFinish();
        }
    }
}
