/*
 * Resolves a coin toss on whichever actor stands at position. Half the time the rolled effect is
 * passed to that actor's hp through Change. Otherwise the same dice are rolled again and dealt as
 * damage. Either way a localized log line reports the outcome.
 */
using System.Collections.Generic;
using UnityEngine;

public class CoinToss : GarravexAction
{
    public Vector2 position;

    private Dice effect;
    private bool scales;

    public CoinToss(Dice effect, bool scales, float duration)
    {
        this.effect = effect;
        this.scales = scales;
        this.duration = duration;
    }

    public override ActionResult OnPerform()
    {
        if (scales)
        {
            // The new Dice built from effect takes the shift, so the Dice passed to the
            // constructor never receives the scaling bonus.
            effect = new Dice(effect);
            effect.shift += actor.characterProgression.AbilityScalingNumber();
        }

        Actor target = game.level.ActorAt(position);

        string result = "coin_toss_result_worthy";
        // Random.value lies in [0, 1], so values below 0.5 pick the "worthy" branch about half the
        // time.
        if (Random.value < 0.5)
        {
            target.stats.hp.Change(effect.Roll());
        }
        else
        {
            target.TakeDamage(this, actor, effect.Roll(), Attack.DamageType.Other);

            result = "coin_toss_result_unworthy";
        }

        EventManager.TriggerEvent("log", new Dictionary<string, object>
        {
            {"message", LocalizationManager.instance.GetLocalizedValue(result)},
            {"_subject", target.GetName()},
            {"isPlayer", target.brain.IsPlayer()},
        });

        return Succeed();
    }
}
