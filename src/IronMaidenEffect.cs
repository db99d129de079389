/*
 * Reflects a share of incoming damage back onto the attacker before the actor takes it, and logs
 * each reflection.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;


public class IronMaidenEffect : StatusEffect
{
    private float damagePart;

    public void Init(float damagePart, int turns)
    {
        Init(null, turns);
        this.damagePart = damagePart;
    }

    public void OnBeforeTakeDamage(Dictionary<string, object> dict)
    {
        var attacker = (Actor) dict["attacker"];

        // Damage with no attacker, or from the actor itself, is not reflected. An attacker
        // carrying this same effect gets nothing back either, which keeps two such actors from
        // returning damage to each other.
        if (attacker != null && attacker != actor)
        {
            if (attacker.GetComponent<ActiveEffects>().UnderEffect(index))
            {
                return;
            }
            
            var inDamage = ((Attack.Info) dict["attackInfo"]).damage;
            // Rounded up: 5 incoming with damagePart 0.5 gives 2.5, reflected as 3. Zero incoming
            // gives 0, and nothing is reflected or logged.
            var damage = (int) Mathf.Ceil(inDamage * damagePart);

            if (damage > 0)
            {
                attacker.TakeDamage(null, actor, damage);
                EventManager.TriggerEvent("log", new Dictionary<string, object>()
                {
                    {"message", LocalizationManager.instance.GetLocalizedValue("iron_maiden_effect")},
                    {"_subject", attacker.GetName() },
                    {"isPlayer", attacker.brain.IsPlayer() }
                });
            }
        }
    }

    public override void SaveToDictionary(Dictionary<string, object> dictionary)
    {
        base.SaveToDictionary(dictionary);
        dictionary.Add("damagePart", damagePart);
    }

    public override void LoadFromDictionary(Dictionary<string, object> dictionary)
    {
        base.LoadFromDictionary(dictionary);
        damagePart = (float) dictionary["damagePart"];
    }
}
