/*
 * Attacks actors on the targeted trajectory with rolled damage and the maximum to-hit bonus, then
 * damages the actor itself. When the player can see the trajectory, each cell gets a delayed
 * coroutine that spawns a fire cloud and attacks, with delays growing by distance; a side effect
 * event carries the longest delay, and self damage follows shortly after. Otherwise all attacks
 * and the self damage happen at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SelfDestruction : GarravexAction
{
    // trajectory is acquired from targetingPart
    public Vector2[] trajectory;

    private GameObject fireCloud;
    private Dice damageToOthers;
    private int damageToSelf;
    private bool scales;

    public SelfDestruction(GameObject fireCloud, float fireCloudLifeSpan, Dice damageToOthers, int damageToSelf, bool scales, float duration)
    {
        this.fireCloud = fireCloud;
        this.damageToOthers = damageToOthers;
        this.damageToSelf = damageToSelf;
        this.scales = scales;

        this.duration = duration;
    }

    public override ActionResult OnPerform()
    {
        if (scales)
        {
            damageToOthers = new Dice(damageToOthers);
            damageToOthers.shift += actor.characterProgression.AbilityScalingNumber();
        }

        if (game.SeenByThePlayer(trajectory))
        {
            float sideEffectTimerStart = 0f;
            for (int i = 0; i < trajectory.Length; i++)
            {
                // Delay is 0.05 s per whole unit of distance beyond the first: a cell 3.7 units
                // away floors to 3 and waits 0.1 s.
                float distance = Mathf.Floor(Vector2.Distance(actor.transform.position, trajectory[i]));
                float delay = 0.05f * (distance - 1);
                // sideEffectTimerStart ends as the largest delay, and is never below 0.
                if (delay > sideEffectTimerStart)
                    sideEffectTimerStart = delay;
                actor.game.PerformDelayedAction(MakeCloud(trajectory[i]), delay);
            }
            EventManager.TriggerEventOneArg("side effect", sideEffectTimerStart);

            // Self damage lands after 0.03 s, before any cell at distance 2 or more has resolved.
            actor.StartCoroutine(SelfHarm(0.03f));
        }
        else
        {
            for (int i = 0; i < trajectory.Length; i++)
            {
                Actor target = actor.game.level.ActorAt(trajectory[i]);
                if (!object.ReferenceEquals(null, target))
                {
                    // Each target rolls its own damage, and Attack.MAX_TO_HIT is added to the base
                    // to-hit roll.
                    Attack a = new Attack(damageToOthers.Roll(), Attack.MAX_TO_HIT);
                    a.Perform(this, actor, target);
                }
            }
            actor.OnDamaged(this, actor, damageToSelf);
        }

        return Succeed();
    }

    private IEnumerator MakeCloud(Vector2 position)
    {
        // Waits until the end of the current frame before spawning or attacking.
        yield return new WaitForEndOfFrame();
       
        // The cloud appears only on cells the player sees, but the attack happens either way.
        if (actor.game.SeenByThePlayer(position))
        {
            Effect effect = GameObject.Instantiate(fireCloud, position, Quaternion.identity).GetComponent<Effect>();
            effect.Init(actor, actor.game.level);
        }
        Actor victim = actor.game.level.ActorAt(position);
        if (!object.ReferenceEquals(null, victim))
        {
            Attack a = new Attack(damageToOthers.Roll(), Attack.MAX_TO_HIT);
            a.Perform(this, actor, victim);
        }
    }

    private IEnumerator SelfHarm(float delay)
    {
        yield return new WaitForSeconds(delay);
        actor.OnDamaged(this, actor, damageToSelf);
    }
}
