/*
 * Strikes the actor at `placement` `count` times with separately rolled damage. It also fires up
 * to three staggered sword sound events. Sounds are triggered whether or not anyone stands on the
 * square. With `scales`, half the ability scaling number is added to the damage shift.
 */
using UnityEngine;
using System.Collections.Generic;

public class Lingchi : GarravexAction
{
    public Vector2 placement;
    private Dice damage;
    private int count;
    private AudioClip sfx;
    private bool scales;

    public Lingchi(Dice damage,
                    int count,
                    AudioClip sfx,
                    bool scales,
                    float duration)
    {
        this.damage = damage;
        this.count = count;
        this.sfx = sfx;
        this.scales = scales;
        this.duration = duration;
}

    public override ActionResult OnPerform()
    {
        if (scales)
        {
            damage = new Dice(damage);
            // The integer division halves the bonus, rounding down: a scaling number of 3 adds 1.
            damage.shift += actor.characterProgression.AbilityScalingNumber() / 2;
        }

        const int MAX_SWORD_SFX_PER_TURN = 3;
        const float SWORD_SFX_DELAY = 0.1f;

        for (int i = 0; i < count; i++)
        {
            // At most three sounds play, 0.1 seconds apart (0, 0.1, 0.2), even when count is
            // larger.
            if (i < MAX_SWORD_SFX_PER_TURN)
            {
                string eventName = "play sfx params";

                Dictionary<string, object> eventData = new Dictionary<string, object>();
                eventData.Add("sfx", sfx);
                eventData.Add("delay", i * SWORD_SFX_DELAY);

                EventManager.TriggerEvent(eventName, eventData);
            }
        }

        Level level = actor.game.level;
        Actor target = level.ActorAt(placement);
        if (target != null)
        {
            // To-hit is read once for the whole flurry.
            int toHit = actor.stats.ToHit();
            for (int i = 0; i < count; i++)
            {
                Attack attack = new Attack(damage.Roll(), toHit);
                // Results are not checked, so the loop always makes `count` attack calls on the
                // same target reference.
                attack.Perform(this, actor, target);
            }
        }

        return Succeed();
	}
}
