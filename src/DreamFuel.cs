/*
 * Feeds the actor on sleeping actors in its field of view. Each visible actor with a sleep effect
 * adds the fixed calorie amount and has its sleep lengthened. The summed calories go to the
 * actor's Hunger, and a localized log line reports either a feast or, for the player only, a
 * failure.
 */
using System.Collections.Generic;
using UnityEngine;

public class DreamFuel : GarravexAction
{
    private int calories;
    private string taste;
    private string baseTaste;
    private int sleepExtension;

    public DreamFuel(int calories, string taste, string baseTaste, int sleepExtension, float duration)
    {
        this.calories = calories;
        this.taste = taste;
        this.baseTaste = baseTaste;
        this.sleepExtension = sleepExtension;

        this.duration = duration;
    }

    public override ActionResult OnPerform()
    {
        bool seenByThePlayer = actor.visibility.playerVisible;
        bool isThePlayer = actor.brain.IsPlayer();
        Hunger hunger = actor.GetComponent<Hunger>();

        // Calories scale with the number of sleepers: 3 sleepers at 20 calories give 60.
        int sleepingCaloriesSum = 0;
        List<Actor> actorsInFov = actor.ActorsInFov();
        foreach (Actor target in actorsInFov)
        {
            Sleep sleep = (Sleep)target.GetComponent<ActiveEffects>().GetStatusEffect(StatusEffectIndex.SLEEP);
            if (sleep != null)
            {
                sleepingCaloriesSum += calories;
                // Extends the existing sleep effect in place instead of adding a new one.
                sleep.duration += sleepExtension;
            }
        }

        if (sleepingCaloriesSum > 0)
        {
            hunger.ModifyCalories(sleepingCaloriesSum);

            if (seenByThePlayer)
            {
                if (isThePlayer)
                {
                    // taste and baseTaste are passed through localization here, so the stored
                    // values are localization keys.
                    EventManager.TriggerEvent("log", new Dictionary<string, object> {
                    { "message", LocalizationManager.instance.GetLocalizedValue("player_feasts_on_dreams") },
                    { "_baseTaste", LocalizationManager.instance.GetLocalizedValue(baseTaste) },
                    { "_taste", LocalizationManager.instance.GetLocalizedValue(taste) }
                });
                }
                else
                {
                    EventManager.TriggerEvent("log", new Dictionary<string, object> {
                    { "message", LocalizationManager.instance.GetLocalizedValue("non_player_feasts_on_dreams") },
                    { "_subject", actor.GetName() }
                });
                }
            }
        }
        else if (seenByThePlayer && isThePlayer)
        {
            EventManager.TriggerEvent("log", new Dictionary<string, object> { 
                { "message", LocalizationManager.instance.GetLocalizedValue("failed_to_feast_on_dreams") }
            });
        }

        return Succeed();
    }
}
