/*
 * Heals the actor by 1 HP when the item code it consumes matches one of the hpRestoringFood
 * prefabs, and logs the heal if the player can see the actor.
 */
using UnityEngine;
using System.Collections.Generic;

public class MouryouCorpseEating : MonoBehaviour {

    public GameObject[] hpRestoringFood;
    public List<int> hpRestoringFoodIds;

    private Actor actor;

	void Start () {
        // The id list is rebuilt here, replacing any contents set in the inspector.
        this.hpRestoringFoodIds = new List<int>();
        foreach (GameObject item in this.hpRestoringFood) {
            this.hpRestoringFoodIds.Add(ItemIndex.GetItemCode(item));
        }
        this.actor = this.GetComponent<Actor>();
	}

    public void OnConsumed(int itemIndex) {
        if (this.hpRestoringFoodIds.Contains(itemIndex)) {
            this.actor.stats.hp.Change(1);
            // The message is logged only when the player can see this actor; the heal happens
            // either way.
            if (this.actor.visibility.playerVisible) {
                EventManager.TriggerEvent("log", 
                    new Dictionary<string, object> { 
                        { "message", LocalizationManager.instance.GetLocalizedValue("healed_for") },
                        { "_subject", this.actor.GetName() },
                        { "_restoredHp", "1" },
                        { "isPlayer", this.actor.brain.IsPlayer() } });
            }
        }

    }
	
}
