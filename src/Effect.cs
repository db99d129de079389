using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of every map effect: a prefab placed on a tile and kept in that tile's EffectPile. It acts
/// on the actor standing on it when that actor ends its turn, and counts its life span down on
/// each level tick. lifeSpan -1 never expires.
/// </summary>
public class Effect : MonoBehaviour {
    public int index = -1;
    public EffectType effectType;
    public bool harmful;
    public bool generated;
    public SpriteRenderer spriteRenderer;
    public Actor creator;
    public int creatorActorIndex = -1;
    public int lifeSpan = -1;

    protected Level level;
    protected int counter;
    protected bool isDead;

    bool finished;

    public virtual void Awake() {
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    /// <summary>
    /// Restored effects come through here too, with a null creator; their creator index is set
    /// afterwards.
    /// </summary>
    public virtual void Init(Actor creator, Level level) {
        this.creator = creator;
        creatorActorIndex = creator == null ? -1 : creator.actorIndex;
        this.level = level;
        counter = 0;
        isDead = false;
        // Removed first, so an effect initialised twice still ticks once.
        level.tickEvent.RemoveListener(ProcessTurn);
        level.tickEvent.AddListener(ProcessTurn);
    }

    public void OnEffect() {
        if (!isDead) {
            EffectSomething();
        }
    }

    protected virtual void EffectSomething() {
    }

    public virtual void ProcessTurn(Level level) {
        if (lifeSpan == -1) {
            return;
        }
        if (++counter >= lifeSpan && !isDead) {
            isDead = true;
            OnFinish();
        }
    }

    /// <summary>
    /// Subclasses often set isDead themselves before calling this, so a separate flag makes sure
    /// the end runs once.
    /// </summary>
    public void OnFinish() {
        if (finished) {
            return;
        }
        finished = true;
        isDead = true;
        level.tickEvent.RemoveListener(ProcessTurn);
        // Effects that only play on screen were never added to a pile.
        foreach (EffectPile pile in level.GetEffects()) {
            if (pile.Contains(this)) {
                level.RemoveEffect(this);
                break;
            }
        }
        OnFinishFinish();
        Destroy(gameObject);
    }

    public virtual void OnFinishFinish() {
    }

    public virtual bool HandleItem(Item item) {
        return false;
    }

    /// <summary>
    /// Called before this effect is added. Ends the first-placed effects of the same kind and
    /// creator, so that with count new ones at most max remain.
    /// </summary>
    public void RemoveExtraEffects(int count, int max) {
        List<Effect> same = new List<Effect>();
        foreach (EffectPile pile in level.GetEffects()) {
            foreach (Effect effect in pile.GetEffects()) {
                if (effect.index == index && effect.creatorActorIndex == creatorActorIndex) {
                    same.Add(effect);
                }
            }
        }
        int extra = same.Count + count - max;
        for (int i = 0; i < extra; i++) {
            same[i].OnFinish();
        }
    }

    public virtual void SaveToDictionary(Dictionary<string, object> dict) {
    }

    public virtual void RestoreFromDictionary(Dictionary<string, object> dict) {
    }

    void OnDestroy() {
        if (level != null) {
            level.tickEvent.RemoveListener(ProcessTurn);
        }
    }
}
