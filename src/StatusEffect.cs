using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of every status effect: a prefab instance held under its actor by ActiveEffects. Apply and
/// UnApply make and undo the change to the actor; on a restore (restored true) saved stats already
/// hold it. duration counts the actor's turns down, and 0 never expires.
/// </summary>
public class StatusEffect : MonoBehaviour {
    /// <summary>
    /// Adding the effect ends the active effects listed here.
    /// </summary>
    [Serializable]
    public class Interaction {
        public GameObject statusEffect;
        public int index;
    }

    public int index;
    public int duration;
    public Actor creator;
    public bool isNegative;
    public string messageKey;
    public string finishedMessageKey;
    public List<Interaction> interactions = new List<Interaction>();

    [HideInInspector]
    public bool isCancelled;
    [HideInInspector]
    public bool isFinished;

    protected Actor actor;

    public virtual void Init(Actor creator, int duration) {
        this.creator = creator;
        this.duration = duration;
    }

    public void SetActor(Actor actor) {
        this.actor = actor;
    }

    public virtual void Apply(bool restored) {
    }

    public virtual void UnApply(bool restored) {
    }

    /// <summary>
    /// Only flags the effect; ActiveEffects ends it at the end of the turn or on UpdateEffects.
    /// </summary>
    public void CancelledListener() {
        isCancelled = true;
    }

    /// <summary>
    /// Posts the per-turn log. ActiveEffects counts the duration down after this.
    /// </summary>
    public virtual void ProcessTurn() {
        if (actor.visibility.playerVisible) {
            PostLog(GetPerTurnLog());
        }
    }

    public virtual void PositionChanged(Vector3 previousPosition) {
    }

    public virtual Dictionary<string, object> GetLog() {
        return MakeLog(messageKey);
    }

    public virtual Dictionary<string, object> GetFinishedLog() {
        return MakeLog(finishedMessageKey);
    }

    public virtual Dictionary<string, object> GetPerTurnLog() {
        return null;
    }

    Dictionary<string, object> MakeLog(string key) {
        Dictionary<string, object> log = new Dictionary<string, object>();
        log.Add("message", LocalizationManager.instance.GetLocalizedValue(key));
        log.Add("_subject", actor.GetName());
        log.Add("isPlayer", actor.brain.IsPlayer());
        return log;
    }

    /// <summary>
    /// Effects with no message for a log leave it out.
    /// </summary>
    public void PostLog(Dictionary<string, object> log) {
        if (log != null && !string.IsNullOrEmpty((string) log["message"])) {
            EventManager.TriggerEvent("log", log);
        }
    }

    public void TestApply() {
        PostLog(GetLog());
    }

    public void TestProcessTurn() {
        PostLog(GetPerTurnLog());
    }

    public void TestUnapply() {
        PostLog(GetFinishedLog());
    }

    /// <summary>
    /// The creator is saved by actor index and found again on load, since the level restores all
    /// actors before any of them loads its effects.
    /// </summary>
    public virtual void SaveToDictionary(Dictionary<string, object> dictionary) {
        dictionary.Add("duration", duration);
        dictionary.Add("creatorIndex", creator == null ? -1 : creator.actorIndex);
    }

    public virtual void LoadFromDictionary(Dictionary<string, object> dictionary) {
        duration = (int) dictionary["duration"];
        int creatorIndex = (int) dictionary["creatorIndex"];
        creator = creatorIndex < 0 ? null : actor.game.level.GetActorByIndex(creatorIndex);
    }
}
