/*
 * Puts the actor into a nap: it becomes an object, its unit graphics are hidden behind a napping
 * decor, and each turn it heals while hurt. For the player the nap runs in stationary mode, adds
 * nutrition each turn and ends when that mode is cancelled; a successful hit also ends it. UnApply
 * removes and destroys the decor and shows the unit graphics again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;


public class HiruneEffect : StatusEffect
{
    public GameObject nappingBaku;
    public int nutritionPerTurn;

    int hpPerTurn;
    Decor bakuInstance;
    Hunger hunger;

    public void Init(int hpPerTurn, int duration)
    {
        // Calls the virtual Init with no creator, then stores the healing per turn.
        Init(null, duration);
        this.hpPerTurn = hpPerTurn;
    }

    public override void Apply(bool restored)
    {
        base.Apply(restored);
            
        actor.status.isObject = true;
        // Keeps the first and third visibility flags as they are and hides only the unit graphics
        // while the decor stands in.
        actor.visibility.SetVisibility(actor.visibility.visible, false, actor.visibility.unitGraphicsVisible);
        bakuInstance = actor.AddDecor(nappingBaku);

        if (actor.brain.IsPlayer())
        {
            EventManager.TriggerEventNoArgs("stationary mode");
            EventManager.StartListeningNoArgs("stationary mode cancelled", CancelledListener);
            // Hunger is fetched only for the player, so nutritionPerTurn is added only to the
            // player.
            hunger = actor.GetComponent<Hunger>();
        }
        else
        {
            actor.game.level.DirtyVisibility();
        }
    }
    
    public override void ProcessTurn()
    {
        // At full hp neither base.ProcessTurn nor the heal runs; below it, hp changes by hpPerTurn
        // each turn.
        if (actor.stats.hp.currentValue < actor.stats.hp.maximumValue)
        {
            base.ProcessTurn();
            actor.stats.hp.Change(hpPerTurn);
        }

        if (hunger != null)
        {
            hunger.ModifyCalories(nutritionPerTurn);
        }
    }

    /// <summary>
    /// Keeps the decor on the actor's cell when the actor is moved.
    /// </summary>
    public override void PositionChanged(Vector3 previousPosition)
    {
        actor.game.level.MoveDecor(bakuInstance, previousPosition, transform.position);
        actor.game.level.DirtyVisibility();
    }

    public override void UnApply(bool restored)
    {
        base.UnApply(restored);

        actor.status.isObject = false;
        actor.stats.hp.Change(hpPerTurn);
        actor.visibility.SetVisibility(actor.visibility.visible, true, actor.visibility.unitGraphicsVisible);
        actor.game.level.RemoveDecor(bakuInstance);
        // The actor's decor reference is cleared before the object is destroyed.
        actor.decor = null;
        Object.Destroy(bakuInstance.gameObject);
        
        // Undoes the player-only subscription and asks to leave stationary mode.
        if (actor.brain.IsPlayer())
        {
            EventManager.StopListeningNoArgs("stationary mode cancelled", CancelledListener);
            EventManager.TriggerEventNoArgs("cancel stationary mode");
        }
    }

    public void OnDefend(Attack attack)
    {
        // Only a hit, where toHit exceeds evasion, ends the nap.
        if (attack.toHit > attack.evasion)
        {
            CancelledListener();
        }
    }

    public override Dictionary<string, object> GetPerTurnLog()
    {
        var dictionary = new Dictionary<string, object>();
        dictionary.Add("message", LocalizationManager.instance.GetLocalizedValue("hirune_each_turn"));
        dictionary.Add("_subject", actor.GetName());
        dictionary.Add("_restoredHp", hpPerTurn.ToString());
        
        return dictionary;
    }


    public override void SaveToDictionary(Dictionary<string, object> dictionary)
    {
        base.SaveToDictionary(dictionary);
        dictionary.Add("hpPerTurn", hpPerTurn);
    }

    public override void LoadFromDictionary(Dictionary<string, object> dictionary)
    {
        base.LoadFromDictionary(dictionary);
        hpPerTurn = (int) dictionary["hpPerTurn"];
    }
}
