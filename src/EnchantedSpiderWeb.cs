/*
 * Turns a cell into a web that snares whoever stands on it when EffectSomething runs, as long as
 * the occupant can move and isn't immune. Each catch always adds an Immobilized status and can
 * also add poison and charm, all built from the prefabs set in the inspector. Every catch uses up
 * one point of durability. The tuning values go through SaveToDictionary and
 * RestoreFromDictionary, which must use the same keys.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnchantedSpiderWeb : Effect {
    public GameObject immobilizedEffect;
    public GameObject poisonedEffect;
    public GameObject charmedEffect;

    public int stuckFor;

    Dice poisonDamage;
    int poisonDuration;
    int charmedDuration;

    /// <summary>
    /// Counts the catches left. It is decremented once per snared actor, and only reaching exactly
    /// zero ends the web.
    /// </summary>
    int durability;

    public EnchantedSpiderWeb() {
    }

    public void Init(Actor creator, int stuckFor, Dice poisonDamage, int poisonDuration, int charmedDuration, int durability, Level level) {
        base.Init(creator, level);
        this.stuckFor = stuckFor;
        this.poisonDamage = poisonDamage;
        this.poisonDuration = poisonDuration;
        this.charmedDuration = charmedDuration;
        this.durability = durability;
    }

    protected override void EffectSomething() {
        Actor occupant = level.ActorAt(transform.position);
        if (occupant != null && !occupant.status.isImmuneToSpiderWeb && occupant.status.canMove) {
            // The creator reference can be null while creatorActorIndex still holds a valid index,
            // for example after a restore. It is looked up again here so that the poison and charm
            // credit the right actor.
            if (creator == null && creatorActorIndex > -1) {
                creator = level.GetActorByIndex(creatorActorIndex);
            }
            ActiveEffects activeEffects = occupant.GetComponent<ActiveEffects>();
            // The immobilize is applied on every catch, whatever the poison and charm settings
            // are.
            Immobilized immobilized = (Immobilized)StatusEffectIndex.MakeStatusEffect(immobilizedEffect);
            immobilized.Init(true, stuckFor);
            activeEffects.AddStatusEffect(immobilized);
            if (poisonDuration > 0) {
                DamageEachTurn dot = (DamageEachTurn)StatusEffectIndex.MakeStatusEffect(poisonedEffect);
                dot.Init(creator, poisonDamage, poisonDuration);
                activeEffects.AddStatusEffect(dot);
            }
            // Charm needs a known creator and a positive duration, and it never applies to the
            // player.
            if (creator != null && charmedDuration > 0 && !occupant.brain.IsPlayer()) {
                Charmed charmed = (Charmed)StatusEffectIndex.MakeStatusEffect(charmedEffect);
                charmed.Init(creator, charmedDuration);
                activeEffects.AddStatusEffect(charmed);
            }
            // Example: with durability 2, the first catch leaves 1 and the second reaches 0, which
            // calls OnFinish.
            if (--durability == 0) {
                OnFinish();
            }
        }
    }

    /// <summary>
    /// The creator is not among these keys. EffectSomething resolves it again from
    /// creatorActorIndex.
    /// </summary>
    public override void SaveToDictionary(Dictionary<string, object> dict) {
        dict.Add("stuckFor", stuckFor);
        dict.Add("poisonDamage", poisonDamage);
        dict.Add("poisonDuration", poisonDuration);
        dict.Add("charmedDuration", charmedDuration);
        dict.Add("durability", durability);
    }

    /// <summary>
    /// Each value is cast straight from the dictionary, so a missing key or a value of a different
    /// type throws.
    /// </summary>
    public override void RestoreFromDictionary(Dictionary<string, object> dict) {
        stuckFor = (int) dict["stuckFor"];
        poisonDamage = (Dice) dict["poisonDamage"];
        poisonDuration = (int) dict["poisonDuration"];
        charmedDuration = (int) dict["charmedDuration"];
        durability = (int) dict["durability"];
    }
}
