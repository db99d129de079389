using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Holds an actor's status effects, which are child objects of the actor. It applies and ends
/// them, runs and counts them down at the end of each of the actor's turns, and saves them with the
/// actor. Effects do not stack by themselves: callers check UnderEffect first.
/// </summary>
public class ActiveEffects : MonoBehaviour, IPersistent, TurnExecutor.ITurnListener {
    [Serializable]
    public class ChangedEvent : UnityEvent<List<StatusEffect>> {
    }

    static string INDICES_KEY = "status effect indices";
    static string DATA_KEY = "status effect data";

    public float chanceToResistNegativeEffects;
    public bool isImmuneToEverything;
    public ChangedEvent changedEvent;

    Actor actor;
    List<StatusEffect> effects;
    // Effects granted by worn items are not saved, since equipping them again on load adds them.
    List<StatusEffect> equipmentEffects;

    void Awake() {
        actor = GetComponent<Actor>();
        effects = new List<StatusEffect>();
        equipmentEffects = new List<StatusEffect>();
        changedEvent = new ChangedEvent();
    }

    public void AddStatusEffect(StatusEffect effect) {
        AddStatusEffect(effect, false);
    }

    /// <summary>
    /// restored is true for effects loaded with the actor or moved over from another body: they
    /// skip the resistance roll and the log, and apply without changing saved stats again.
    /// </summary>
    public void AddStatusEffect(StatusEffect effect, bool restored) {
        ActiveEffects previousOwner = effect.GetComponentInParent<ActiveEffects>();
        if (previousOwner != null && previousOwner != this) {
            previousOwner.effects.Remove(effect);
        }
        effect.transform.SetParent(transform, false);
        effect.SetActor(actor);
        if (!restored && effect.isNegative &&
            (isImmuneToEverything || UnityEngine.Random.value < chanceToResistNegativeEffects)) {
            Destroy(effect.gameObject);
            return;
        }
        foreach (StatusEffect.Interaction interaction in effect.interactions) {
            RemoveStatusEffect(interaction.index);
        }
        effect.isCancelled = false;
        effect.isFinished = false;
        effects.Add(effect);
        effect.Apply(restored);
        if (!restored && actor.visibility.playerVisible) {
            effect.PostLog(effect.GetLog());
        }
        changedEvent.Invoke(effects);
    }

    /// <summary>
    /// Granted by a worn charm: no resistance roll and no log, and it is left out of saves.
    /// </summary>
    public void AddStatusEffectForPainOmamori(StatusEffect effect) {
        effect.transform.SetParent(transform, false);
        effect.SetActor(actor);
        effects.Add(effect);
        equipmentEffects.Add(effect);
        effect.Apply(false);
        changedEvent.Invoke(effects);
    }

    public bool UnderEffect(int index) {
        return GetStatusEffect(index) != null;
    }

    public StatusEffect GetStatusEffect(int index) {
        foreach (StatusEffect effect in effects) {
            if (effect.index == index && !effect.isFinished) {
                return effect;
            }
        }
        return null;
    }

    public List<StatusEffect> GetStatusEffects() {
        return effects;
    }

    public bool UnderNegativeStatusEffects() {
        foreach (StatusEffect effect in effects) {
            if (effect.isNegative && !effect.isFinished) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Ends every effect with this index at once; UpdateEffects then takes them off the list.
    /// </summary>
    public void RemoveStatusEffect(int index) {
        foreach (StatusEffect effect in effects.ToArray()) {
            if (effect.index == index && !effect.isFinished) {
                End(effect);
            }
        }
    }

    public void RemoveStatusEffects(bool onlyNegative) {
        foreach (StatusEffect effect in effects.ToArray()) {
            if (!effect.isFinished && (effect.isNegative || !onlyNegative)) {
                End(effect);
            }
        }
        UpdateEffects();
    }

    /// <summary>
    /// Ends cancelled effects, drops every ended one and tells the listeners.
    /// </summary>
    public void UpdateEffects() {
        foreach (StatusEffect effect in effects.ToArray()) {
            if (effect.isCancelled && !effect.isFinished) {
                End(effect);
            }
            if (effect.isFinished) {
                effects.Remove(effect);
                equipmentEffects.Remove(effect);
                Destroy(effect.gameObject);
            }
        }
        changedEvent.Invoke(effects);
    }

    /// <summary>
    /// Marked finished before UnApply, so an UnApply that asks UnderEffect no longer counts itself.
    /// </summary>
    void End(StatusEffect effect) {
        effect.isFinished = true;
        effect.UnApply(false);
        if (actor.visibility.playerVisible) {
            effect.PostLog(effect.GetFinishedLog());
        }
    }

    /// <summary>
    /// Run when another body becomes the player, so effects set up their player-only parts.
    /// </summary>
    public void ReApplyEffects() {
        foreach (StatusEffect effect in effects.ToArray()) {
            if (!effect.isFinished) {
                effect.UnApply(true);
                effect.Apply(true);
            }
        }
    }

    public void SetPuppetColor(Color color) {
        actor.puppet.spriteRenderer.color = color;
    }

    /// <summary>
    /// Sent by Actor.SetPosition with the tile it left.
    /// </summary>
    public void OnPositionChanged(Vector3 previousPosition) {
        foreach (StatusEffect effect in effects.ToArray()) {
            if (!effect.isFinished) {
                effect.PositionChanged(previousPosition);
            }
        }
    }

    /// <summary>
    /// Sent by Actor.Die. The effects are undone, with no logs, and go with the body; one that a
    /// death handler moves to a new body leaves this list when it is added there.
    /// </summary>
    public void Died() {
        foreach (StatusEffect effect in effects.ToArray()) {
            if (!effect.isFinished) {
                effect.isFinished = true;
                effect.UnApply(false);
            }
        }
        effects.Clear();
        equipmentEffects.Clear();
        changedEvent.Invoke(effects);
    }

    /// <summary>
    /// Runs each effect's turn, then counts its duration down; one that reaches 0 ends.
    /// </summary>
    public void TurnAction() {
        foreach (StatusEffect effect in effects.ToArray()) {
            if (effect.isCancelled || effect.isFinished) {
                continue;
            }
            effect.ProcessTurn();
            if (actor.status.isDead) {
                return;
            }
            if (effect.duration > 0 && --effect.duration == 0) {
                effect.CancelledListener();
            }
        }
        UpdateEffects();
    }

    public int Priority {
        get {
            return 400;
        }
    }

    public void SaveToDictionary(Dictionary<string, object> dictionary) {
        List<int> indices = new List<int>();
        List<Dictionary<string, object>> data = new List<Dictionary<string, object>>();
        foreach (StatusEffect effect in effects) {
            if (effect.isFinished || equipmentEffects.Contains(effect)) {
                continue;
            }
            Dictionary<string, object> effectData = new Dictionary<string, object>();
            effect.SaveToDictionary(effectData);
            indices.Add(effect.index);
            data.Add(effectData);
        }
        dictionary.Add(INDICES_KEY, indices.ToArray());
        dictionary.Add(DATA_KEY, data);
    }

    public void LoadFromDictionary(Dictionary<string, object> dictionary) {
        int[] indices = (int[]) dictionary[INDICES_KEY];
        List<Dictionary<string, object>> data = (List<Dictionary<string, object>>) dictionary[DATA_KEY];
        for (int i = 0; i < indices.Length; i++) {
            StatusEffect effect = StatusEffectIndex.MakeStatusEffect(indices[i]);
            effect.SetActor(actor);
            effect.LoadFromDictionary(data[i]);
            AddStatusEffect(effect, true);
        }
    }
}
