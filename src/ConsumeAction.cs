/*
 * Lets an actor eat an Edible. The attempt fails, with a log line, if the actor's Diet rejects the
 * item or its Hunger cannot eat more. On success the steps run in order: log when visible, add
 * calories, play the sound, apply any FoodEffect, remove the item from the inventory or the level,
 * broadcast OnConsumed, then destroy the item's object.
 */
using System.Collections.Generic;
using UnityEngine;

public class ConsumeAction : GarravexAction
{
    private Edible food;

    public ConsumeAction(Edible food)
    {
        this.food = food;
    }

    public override ActionResult OnPerform()
    {
        Item item = food.GetComponent<Item>();

		// Diet is optional, and an actor without one may eat any item. When it refuses, its own
		// explanation key is shown.
		Diet diet = actor.GetComponent<Diet>();
		if (diet != null)
		{
			if (!diet.CanEat(item))
			{
				EventManager.TriggerEvent("log", new Dictionary<string, object>
				{
					{"message", LocalizationManager.instance.GetLocalizedValue(diet.explanation)}
				});
				return Fail();
			}
		}

        // Hunger is used without a null check, so the eating actor must carry a Hunger component.
        Hunger hunger = actor.GetComponent<Hunger>();
        if (!hunger.CanEat())
        {
            EventManager.TriggerEvent("log", new Dictionary<string, object>
            {
                {"message", LocalizationManager.instance.GetLocalizedValue("too_full_to_eat")}
            });
            return Fail();
        }

        // The meal is logged only when the player can see the actor. The player's own line also
        // carries the food's comment.
        if (actor.visibility.playerVisible)
        {
            if (actor.brain.IsPlayer())
            {
                EventManager.TriggerEvent("log", new Dictionary<string, object>
                {
                    {"message", LocalizationManager.instance.GetLocalizedValue("food_log_with_comment")},
                    {"_subject", actor.GetName()},
                    {"_verb", food.verb},
                    {"_object", item.itemName},
                    {"_comment", food.comment},
                    {"isPlayer", true}
                });
            }
            else
            {
                EventManager.TriggerEvent("log", new Dictionary<string, object>
                {
                    {"message", LocalizationManager.instance.GetLocalizedValue("food_log")},
                    {"_subject", actor.GetName()},
                    {"_verb", food.verb},
                    {"_object", item.itemName},
                    {"isPlayer", false}
                });
            }
        }

        // Calories are added only after both refusal checks have passed, so a failed attempt
        // changes nothing.
        hunger.ModifyCalories(food.nutrition);

        if (actor.visibility.playerVisible && food.sound != null)
        {
             EventManager.TriggerEventOneArg("play sfx", food.sound);
        }

        FoodEffect effect = food.GetComponent<FoodEffect>();
        if (effect != null)
        {
            effect.AffectActor(actor);
        }

        // The item is either carried or lying on the level; it is removed from whichever one holds
        // it. Only inventory removal raises "inventory update".
        Inventory inventory = actor.GetComponent<Inventory>();
        if (inventory.Contains(item))
        {
            inventory.RemoveItem(item);
            EventManager.TriggerEventNoArgs("inventory update");
        }
        else
        {
            game.level.RemoveItem(item);
        }

        // DontRequireReceiver lets the broadcast pass silently when no component on the actor
        // handles OnConsumed.
        actor.BroadcastMessage("OnConsumed", item.itemIndex, SendMessageOptions.DontRequireReceiver);
        Destroy(item.gameObject);

        return Succeed();
    }
}
