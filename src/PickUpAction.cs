/*
 * Moves one specific item from the pile under the actor into its inventory. It fails when the item
 * is null, absent from that pile, or the inventory is full. On success it logs the pickup,
 * refreshes the inventory view and plays the item's pickup sound.
 */
using System.Collections.Generic;
using UnityEngine;

public class PickUpAction : GarravexAction {
	private Item item;
	
	public PickUpAction (Item item) {
		this.item = item;
	}
	
	public override ActionResult OnPerform () {
		if (item == null) {
			return Fail();
		}
		Pile pile = game.level.ItemsAt(actor.transform.position);
		if ((pile == null) || (pile.ItemCount() == 0) || (!pile.Contains(item))) {
			return Fail();
		}
		Inventory inventory = actor.GetComponent<Inventory>();
		if (inventory.IsFull()) {
			return Fail();
		}
		actor.game.level.RemoveItem(item);
		actor.previousPosition = Vector3.zero;
		EventManager.TriggerEvent(
			"log", new Dictionary<string, object>() {
				{"message", LocalizationManager.instance.GetLocalizedValue("pick_up_something")},
				{"_subject", actor.GetName()},
				{"_object", item.itemName},
				{"isPlayer", actor.brain.IsPlayer()}
			}
		);
		inventory.AddItem(item);
		EventManager.TriggerEventNoArgs("inventory update");
		EventManager.TriggerEventOneArg("play sfx", item.GetComponent<Takable>().pickUpSfx);
		// Only the first pickup of each amulet index counts. It bumps the stats counter and adds
		// 50 to the player brain's score, whichever actor picked it up.
		if ((ItemIndex.CategoryCode(item.itemIndex) == ItemIndex.AMULETS_CATEGORY) && (!game.collectedAmulets.Contains(item.itemIndex))) {
			game.collectedAmulets.Add(item.itemIndex);
			game.stats.BumpUpCounter(game.stats.amuletsCollected, item.itemIndex);
			((PlayerBrain) game.playerMonster.brain).score += 50;
		}
		return Succeed();
	}
}
