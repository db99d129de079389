/*
 * Stops the actor from moving and applies evasion and to-hit penalties while active; the web
 * variant plays a sound when it ends in the player's view.
 */
using System.Collections.Generic;
using UnityEngine;


public class Immobilized : StatusEffect
{
    public AudioClip sfx;
    

    public int evasionPenalty;
    public int toHitPenalty;

    bool web;

    public void Init(bool web, int turns)
    {
        base.Init(null, turns);
        this.web = web;
    }

    public void Init(int turns)
    {
        base.Init(null, turns);
    }

    public override void Apply(bool restored)
    {
        base.Apply(restored);
        // Set on every Apply, restored or not, unlike the penalties below.
        actor.status.canMove = false;

        if (!restored)
        {
            actor.stats.bonusEvasion -= evasionPenalty;
            actor.stats.bonusToHit -= toHitPenalty;
        }
    }

    public override void UnApply(bool restored)
    {
        base.UnApply(restored);

        var effects = actor.GetComponent<ActiveEffects>();

        // Movement comes back only if none of these three other effects is active on the actor;
        // otherwise canMove stays false.
        if (!effects.UnderEffect(StatusEffectIndex.PARALYZED) && 
            !effects.UnderEffect(StatusEffectIndex.LATERNIZED) &&
            !effects.UnderEffect(StatusEffectIndex.UMBRELLIZED))
        {
            actor.status.canMove = true;
        }

        // Sound only for the web variant, on a fresh removal, while the player can see the actor.
        if (web && !restored && actor.visibility.playerVisible)
        {
            EventManager.TriggerEventOneArg("play sfx", sfx);
        }
       
        // Penalties are given back under the same test that applied them.
        if (!restored)
        {

            actor.stats.bonusEvasion += evasionPenalty;
            actor.stats.bonusToHit += toHitPenalty;
        }
    }

    public override void SaveToDictionary(Dictionary<string, object> dictionary)
    {
        base.SaveToDictionary(dictionary);
        dictionary.Add("web", web);
    }

    public override void LoadFromDictionary(Dictionary<string, object> dictionary)
    {
        base.LoadFromDictionary(dictionary);
        web = (bool) dictionary["web"];
    }
}
