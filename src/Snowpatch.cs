/*
 * A snow tile that hits the actor on its tile for a fixed amount, logs the hit when it is visible,
 * may apply a freezing status, and then finishes. The short Init rolls the damage once and sets
 * the freezing defaults. The long Init calls it first and then overwrites those values. The team
 * comes from the creator, or is 1 without one. A lifeSpan of -1 means turns never end it;
 * otherwise ProcessTurn counts turns and finishes the patch once counter reaches lifeSpan.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Snowpatch : Effect {
    public GameObject freezingEffect;
    private int damage;
    private int team; // A team of an actor that created this snowpatch.
    private float freezingChance;
    private int freezingDamage;
    private int freezingSlowdown;
    private int freezingDuration;

    public override void Init(Actor creator, Level level) {
        base.Init(creator, level);
        // Rolled once at creation, so the same patch always deals the same amount.
        damage = new Dice(1, 3).Roll();
        lifeSpan = -1;
        freezingChance = 0.25f;
        freezingDamage = 1;
        freezingSlowdown = -25;
        freezingDuration = 3;
        counter = 0;
        if (creator == null) {
            team = 1;
        } else {
            team = creator.Team;
        }
    }

    public void Init(Actor creator, int damage, int lifetime,
                     float freezingChance, int freezingDamage, int freezingSlowdown, int freezingDuration,
                     Level level) {
        // Running the short overload first means base.Init happens once and any value not passed
        // in here keeps its default. This overload reads creator.Team directly, so it needs a
        // creator.
        Init(creator, level);
        this.damage = damage;
        lifeSpan = lifetime;
        this.freezingChance = freezingChance;
        this.freezingDamage = freezingDamage;
        this.freezingSlowdown = freezingSlowdown;
        this.freezingDuration = freezingDuration;
        counter = 0;
        team = creator.Team;
    }

    public override void ProcessTurn(Level level) {
        if (lifeSpan == -1) {
            return;
        }
        if (++counter >= lifeSpan && !isDead) {
            isDead = true;
            OnFinish();
        }
    }

    protected override void EffectSomething() {
        Actor actor = level.ActorAt(transform.position);
        if (actor != null && !actor.status.isImmuneToSnow) {
            actor.TakeDamage(null, creator, damage, Attack.DamageType.Other);
            if (actor.visibility.playerVisible) {
                SendMessage("InvokeStaticFeedback");
                EventManager.TriggerEvent("log", new Dictionary<string, object>() {
                    { "message", LocalizationManager.instance.GetLocalizedValue("snowpatch_effect") },
                    { "_subject", actor.GetName() },
                    { "case_subject", 4 },
                    { "_freezingDamage", damage.ToString() },
                    { "_unitOfDamage", RussianHorror.GetPlural(
                        damage, LocalizationManager.instance.GetLocalizedValue("points_label")) },
                    { "isPlayer", actor.brain.IsPlayer() }
                });
            }
            // With the default chance of 0.25, about one hit in four also applies freezing.
            if (UnityEngine.Random.value < freezingChance) {
                Freezing effect = (Freezing) StatusEffectIndex.MakeStatusEffect(freezingEffect);
                effect.Init(creator, freezingDamage, freezingSlowdown, freezingDuration);
                actor.GetComponent<ActiveEffects>().AddStatusEffect(effect);
            }
            // The patch finishes after any hit, whether or not freezing was applied.
            OnFinish();
        }
    }

    public override void SaveToDictionary(Dictionary<string, object> dict) {
        dict.Add("damage", damage);
        dict.Add("team", team);
        dict.Add("lifetime", lifeSpan);
        dict.Add("counter", counter);
    }

    public override void RestoreFromDictionary(Dictionary<string, object> dict) {
        damage = (int) dict["damage"];
        team = (int) dict["team"];
        lifeSpan = (int) dict["lifetime"];
        counter = (int) dict["counter"];
    }
}
