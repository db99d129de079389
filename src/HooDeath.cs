/*
 * When a Hoo actor dies, removes one corpse from its tile and builds a new player of the same
 * yokaiIndex. The new player copies the actorIndex, facing, level, any Shapeshifted effect, any
 * HitodamaDeath setting, positional ability state, and the inventory except the first item with
 * itemIndex 8. It then takes control on the same tile and a localized message is logged.
 * isDisabled skips all of it.
 */
using System.Collections.Generic;
using UnityEngine;

public class HooDeath : MonoBehaviour {

    public bool isDisabled;

    public void Died()
    {
        if (this.isDisabled)
        {
            return;
        }
        Actor oldHoo = this.GetComponent<Actor>();
        Level level = oldHoo.game.level;

        // Only the first corpse found in the pile is removed and destroyed.
        Pile pile = level.ItemsAt(this.transform.position);
        if (pile != null)
        {
            Item corpse = null;
            foreach (var item in pile.GetItems())
            {
                if (item.itemIndex == ItemIndex.CORPSE)
                {
                    corpse = item;
                    break;
                }
            }
            if (corpse != null)
            {
                level.RemoveItem(corpse);
                Destroy(corpse.gameObject);
            }
        }

        //Create player
        Actor player = YokaiIndex.MakeYokai(oldHoo.yokaiIndex);
        player.actorIndex = oldHoo.actorIndex;
        if (!oldHoo.facingRight)
        {
            player.OnFacingDirectionChanged(-1);
        }
        player.characterProgression.SetLevel(oldHoo.characterProgression.level, false);
        // GetComponentInChildren also searches this object itself.
        Shapeshifted shapeshifted = this.GetComponentInChildren<Shapeshifted>();
        if (shapeshifted != null)
        {
            player.GetComponent<ActiveEffects>().AddStatusEffect(shapeshifted, true);
        }
        HitodamaDeath checkHitodama = this.GetComponent<HitodamaDeath>();
        if (checkHitodama != null)
        {
            player.gameObject.AddComponent<HitodamaDeath>().hitodamaIndex = checkHitodama.hitodamaIndex;
        }

        //Copy skills from Hoo to new player
        Ability[] abilities = this.GetComponent<ActionPool>().GetAbilities();
        Ability[] playerAbilities = player.GetComponent<ActionPool>().GetAbilities();
        // Abilities are matched by position, and only the shorter list's length is copied. For
        // example, with 3 Hoo abilities and 2 player abilities, indices 0 and 1 are copied.
        for (int i = Mathf.Min(abilities.Length, playerAbilities.Length), j = 0; j < i; j ++)
        {
            playerAbilities[j].GetComponent<AbilityAction>().Copy(abilities[j].GetComponent<AbilityAction>());
        }

        //Remove Hoo's omamori from inventory and give leftover items to new player
        List<Item> items = this.GetComponent<Inventory>().GetItems();
        Item omamoriItem = null;
        foreach (var item in items)
        {
            if (item.itemIndex == 8)
            {
                omamoriItem = item;
                break;
            }
        }
        // items is the list returned by GetItems, so this edits the old inventory's list directly.
        items.Remove(omamoriItem);
        Destroy(omamoriItem.gameObject);
        player.status.isDead = true;
        // The new inventory receives what is left. Anything beyond its capacity is dropped on the
        // tile by AddBunchOfItems.
        player.GetComponent<Inventory>().AddBunchOfItems(items);

        oldHoo.game.MakeMonsterIntoPlayer(player);
        player.status.isDead = false;
        player.energy.energy = Energy.ACTION_COST;
        player.InitOnLevel(oldHoo.game, level, oldHoo.transform.position);
        PlayerBrain playerBrain = (PlayerBrain)player.brain;
        playerBrain.OnPositionChanged(Vector3.zero);
        playerBrain.Sync((PlayerBrain)oldHoo.brain);
        // The new player is marked as inside the field of view straight away.
        player.visibility.inFov = true;

        EventManager.TriggerEvent("log",
            new Dictionary<string, object> { { "message", LocalizationManager.instance.GetLocalizedValue("hoo_omamori_effect") } });
    }
}
