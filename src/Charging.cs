/*
 * Lets an ability charge before it fires. StartCharging puts a charging status effect on the
 * actor, with a turn count chosen by ability level. ChargingComplete queues the stored action on
 * the owner's brain and raises a one-shot ready flag that IsReady consumes. StopCharging and
 * CancelCharging clear that flag. The flag and action index are saved under keys prefixed by the
 * ability name, and loading a ready state queues the action again.
 */
using UnityEngine;
using System.Collections.Generic;

public class Charging : MonoBehaviour, IPersistent
{
    public GameObject chargingStatusEffect;
    /// <summary>
    /// Charging turns indexed by ability level, so there must be one entry per level.
    /// </summary>
    public int[] turns;

    private bool isReady;
    private int actionIndex;

    private int chargingStatusEffectIndex;

    private const string KEY_READY = "charging ready";
    private const string KEY_INDEX = "charging index";

    void Start()
    {
        // The index is resolved once so StopCharging can remove the effect by index.
        chargingStatusEffectIndex = StatusEffectIndex.GetIndex(chargingStatusEffect);
    }

    /// <summary>
    /// Reading the flag clears it, so only the first call after completion returns true.
    /// </summary>
    public bool IsReady()
    {
        if (isReady)
        {
            isReady = false;
            return true;
        }
        return false;
    }

    public void StartCharging(Actor actor, int actionIndex)
    {
        ChargingAbility chargingAbility = (ChargingAbility)StatusEffectIndex.MakeStatusEffect(chargingStatusEffect);
        chargingAbility.Init(actor, actionIndex, turns[GetComponent<AbilityAction>().ability.level]);
        actor.GetComponent<ActiveEffects>().AddStatusEffect(chargingAbility);
    }

    public void ChargingComplete(int actionIndex)
    {
        Actor owner = GetComponentInParent<Actor>();

        AnimatedAction action = owner.actionPool.GetAction(actionIndex);
        // Player actions are initialised with a null argument; other actors pass
        // TargetingPart.NOT_NEEDED.
        if (owner.brain.IsPlayer())
        {
            action.Init(null);
        }
        else
        {
            action.Init(TargetingPart.NOT_NEEDED);
        }

        // isObject is false only while SetNextAction runs and is always true afterwards, whatever
        // it was before.
        owner.status.isObject = false;
        owner.brain.SetNextAction(action);
        owner.status.isObject = true;

        isReady = true;

        this.actionIndex = actionIndex;
    }

    public void StopCharging(Actor actor)
    {
        ActiveEffects e = actor.GetComponent<ActiveEffects>();
        e.RemoveStatusEffect(chargingStatusEffectIndex);
        e.UpdateEffects();
        isReady = false;
    }

    public void CancelCharging()
    {
        Actor owner = GetComponentInParent<Actor>();

        owner.status.isObject = false;
        owner.brain.SetNextAction(null);
        owner.status.isObject = true;

        isReady = false;
    }

    #region Persistence

    public void SaveToDictionary(Dictionary<string, object> dictionary)
    {
        Ability ability = GetComponent<AbilityAction>().ability;
        dictionary.Add(ability.abilityName + KEY_READY, isReady);
        dictionary.Add(ability.abilityName + KEY_INDEX, actionIndex);
    }

    public void LoadFromDictionary(Dictionary<string, object> dictionary)
    {
        object o;
        Ability ability = GetComponent<AbilityAction>().ability;
        // Missing keys leave the current values in place.
        if (dictionary.TryGetValue(ability.abilityName + KEY_READY, out o))
        {
            isReady = (bool)o;
        }

        object o2;
        if (dictionary.TryGetValue(ability.abilityName + KEY_INDEX, out o2))
        {
            actionIndex = (int)o2;
        }

        // A saved ready state queues the action again through ChargingComplete, which also sets
        // the flag and index.
        if (isReady)
        {
            ChargingComplete(actionIndex);
        }
    }

    #endregion
}
