/*
 * Handles an actor's death when the Died message arrives, which Actor.Die sends after taking the
 * actor off the level. It logs the death and plays a sound if the actor is in view, spawns an
 * experience unit, may drop up to two items, spills the inventory onto the ground, refreshes
 * visibility for non-player deaths, and then destroys the game object. Only dropExp is persisted.
 */
using System.Collections.Generic;
using UnityEngine;

public class Death : MonoBehaviour, IPersistent
{
    public GameObject drop = null;
    public GameObject addDrop = null;
    public bool dropExp;
    public AudioClip deathSfx;
    public bool deathSoundLog;

    static string KEY = "death";

    public void Died()
    {
        Actor actor = GetComponent<Actor>();
        bool isPlayer = actor.brain.IsPlayer();

        if (deathSoundLog && actor.visibility.inFov)
        {
            EventManager.TriggerEventOneArg("play sfx", deathSfx);

            string name = actor.GetName();
            // Non-player actors the player could not see are logged under a generic invisible name
            // instead of their own.
            if (!isPlayer && !actor.visibility.visible)
            {
                name = LocalizationManager.instance.GetLocalizedValue("invisible_actor_name");
            }

            EventManager.TriggerEvent("log", new Dictionary<string, object>
            {
                { "message", LocalizationManager.instance.GetLocalizedValue("death_message") },
                { "_subject", name },
                { "isPlayer", actor.brain.IsPlayer() }
            });
        }

        Level level = actor.game.level;

        // drop exp
        if (dropExp)
        {
            GameObject yokaiPrefab = GameObject.Find("World").GetComponent<World>().exp;
            // The unit is made at the origin and then placed at the dead actor's position and
            // registered on the level by InitOnLevel.
            Actor expUnit = YokaiIndex.MakeYokai(yokaiPrefab, Vector3.zero);
            expUnit.InitOnLevel(actor.game, level, transform.position);
        }
        
        // drop potential items
        // high chance for potion, low for scroll
        if (drop != null && Random.value < 0.8f)
        {
            Item item = ItemIndex.MakeItem(drop, transform.position);
            item.SendMessage("SetMaker", actor.yokaiIndex, SendMessageOptions.DontRequireReceiver);
            level.AddItem(item);
        }
        
        if (addDrop != null && Random.value < 0.5f)
        {
            Item additionalItem = ItemIndex.MakeItem(addDrop,transform.position);
            additionalItem.SendMessage("SetMaker", actor.yokaiIndex, SendMessageOptions.DontRequireReceiver);
            level.AddItem(additionalItem);
        }
        
        // destroy items being carried
        // the player should carry loot all the time (dropped only when disappearing hitodama reduces to zero)
        var hitodamaDeath = GetComponent<HitodamaDeath>();
        var hooDeath = GetComponent<HooDeath>();
        // Non-players always spill their inventory; the player does only when each of
        // HitodamaDeath and HooDeath is absent or disabled, so an active one keeps the loot.
        if (!isPlayer || (hitodamaDeath == null || hitodamaDeath.isDisabled) && (hooDeath == null || hooDeath.isDisabled))
        {
            level.AddBunchOfItems(GetComponent<Inventory>().RemoveAllItems(), transform.position);

            if (isPlayer)
            {
                EventManager.TriggerEventNoArgs("inventory update");
            }
        }

        // update visibility after remove an actor from the active list
        if (!isPlayer)
        {
            level.DirtyVisibility();
            level.RefreshVisibility(actor.game.playerMonster.fov);
        }

        // Destroyed last because the steps above read this object's components and position.
        Destroy(this.gameObject);
    }

    public void SaveToDictionary(Dictionary<string, object> dictionary)
    {
        // Dictionary.Add throws if the key is already present, so a save dictionary can hold only
        // one Death entry.
        dictionary.Add(KEY, dropExp);
    }

    public void LoadFromDictionary(Dictionary<string, object> dictionary)
    {
        // Throws KeyNotFoundException if the saved dictionary lacks this key.
        dropExp = (bool)dictionary[KEY];
    }
}
