using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The map effects on one tile.
/// </summary>
public class EffectPile {
    public int x;
    public int y;
    List<Effect> effects;

    public EffectPile(Vec2d position) {
        this.x = position.x;
        this.y = position.y;
        effects = new List<Effect>();
    }

    /// <summary>
    /// Rebuilds the effects from a snapshot. Init runs again before the saved values are put back,
    /// so tile changes and the level tick are set up as for a new effect.
    /// </summary>
    public EffectPile(Snapshot snapshot, Level level) {
        this.x = snapshot.x;
        this.y = snapshot.y;
        Vector3 position = new Vector3(x, y, 0);
        effects = new List<Effect>();
        for (int i = 0; i < snapshot.effectIndices.Length; i++) {
            Effect effect = EffectIndex.MakeEffect(snapshot.effectIndices[i], position);
            effect.Init(null, level);
            effect.creatorActorIndex = snapshot.creatorActorIndices[i];
            effect.RestoreFromDictionary(snapshot.effectSnapshots[i]);
            effects.Add(effect);
        }
    }

    public void AddEffect(Effect effect) {
        effects.Add(effect);
    }

    public void RemoveEffect(Effect effect) {
        effects.Remove(effect);
    }

    /// <summary>
    /// Ends every effect with this registry index, which also takes it off the level.
    /// </summary>
    public void RemoveEffect(int effectIndex) {
        foreach (Effect effect in effects.ToArray()) {
            if (effect.index == effectIndex) {
                effect.OnFinish();
            }
        }
    }

    public void RemoveEffectType(EffectType type) {
        foreach (Effect effect in effects.ToArray()) {
            if (effect.effectType == type) {
                effect.OnFinish();
            }
        }
    }

    public bool Contains(Effect effect) {
        return effects.Contains(effect);
    }

    public bool Contains(int effectIndex) {
        foreach (Effect effect in effects) {
            if (effect.index == effectIndex) {
                return true;
            }
        }
        return false;
    }

    public bool ContainsType(EffectType type) {
        foreach (Effect effect in effects) {
            if (effect.effectType == type) {
                return true;
            }
        }
        return false;
    }

    public int EffectCount() {
        return effects.Count;
    }

    /// <summary>
    /// Returns the live list.
    /// </summary>
    public List<Effect> GetEffects() {
        return effects;
    }

    public bool IsHarmful() {
        foreach (Effect effect in effects) {
            if (effect.harmful) {
                return true;
            }
        }
        return false;
    }

    public void SetVisible(bool on) {
        foreach (Effect effect in effects) {
            if (effect.spriteRenderer != null) {
                effect.spriteRenderer.enabled = on;
            }
        }
    }

    public void OnEffect(Actor actor) {
        OnEffect(actor, -1);
    }

    /// <summary>
    /// Runs over a copy, since an effect may finish and leave the pile while it acts. Actors immune
    /// to ground effects pass over ground and vegetation (webs, slime, snow, traps, shrubs).
    /// </summary>
    public void OnEffect(Actor actor, int excludedEffect) {
        foreach (Effect effect in effects.ToArray()) {
            if (effect.index == excludedEffect && excludedEffect != -1) {
                continue;
            }
            if (actor.status.isImmuneToGroundEffects &&
                (effect.effectType == EffectType.GROUND || effect.effectType == EffectType.VEGETATION)) {
                continue;
            }
            effect.OnEffect();
        }
    }

    public Snapshot TakeSnapshot() {
        return new Snapshot(this);
    }

    /// <summary>
    /// Save form of a pile. Effects made by map generation are left out, because generation places
    /// them again when the level is rebuilt, and so are effects that are not in the registry.
    /// </summary>
    [Serializable]
    public class Snapshot {
        public int x;
        public int y;
        public int[] effectIndices;
        public int[] creatorActorIndices;
        public Dictionary<string, object>[] effectSnapshots;

        public Snapshot(EffectPile pile) {
            this.x = pile.x;
            this.y = pile.y;
            List<Effect> saved = new List<Effect>();
            foreach (Effect effect in pile.effects) {
                if (!effect.generated && effect.index >= 0) {
                    saved.Add(effect);
                }
            }
            effectIndices = new int[saved.Count];
            creatorActorIndices = new int[saved.Count];
            effectSnapshots = new Dictionary<string, object>[saved.Count];
            for (int i = 0; i < saved.Count; i++) {
                effectIndices[i] = saved[i].index;
                creatorActorIndices[i] = saved[i].creatorActorIndex;
                effectSnapshots[i] = new Dictionary<string, object>();
                saved[i].SaveToDictionary(effectSnapshots[i]);
            }
        }
    }
}
