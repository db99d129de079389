/*
 * Makes a melee strike on the square `placement`, always rolling with Attack.MAX_TO_HIT. On a hit,
 * the target may be immobilized for `count` turns with probability `chance`. When `scales` is set,
 * the damage shift grows by the actor's full ability scaling number. An empty target square still
 * counts as a successful action.
 */
using UnityEngine;

public class Hamstring : GarravexAction
{
    public Vector2 placement;
    private Dice damage;
    private int count;
    private float chance;
    private bool scales;

    public Hamstring(Dice damage,
                        int count,
                        float chance,
                        bool scales,
                        float duration)
    {
        this.damage = damage;
        this.count = count;
        this.chance = chance;
        this.scales = scales;
        this.duration = duration;
    }

    public override ActionResult OnPerform()
    {
        if (scales)
        {
            damage = new Dice(damage);
            // The full scaling number is added here, whereas KiArrow and Lingchi add only half.
            damage.shift += actor.characterProgression.AbilityScalingNumber();
        }

        Level level = actor.game.level;
        Actor target = level.ActorAt(placement);
        if (target != null)
        {
            // Damage is rolled once per strike and to-hit is pinned at the maximum, ignoring the
            // actor's stats.
            Attack attack = new Attack(damage.Roll(), Attack.MAX_TO_HIT);
            if (attack.Perform(this, actor, target).hit)
            {
                // Random.value lies in [0, 1], so chance 1 always immobilizes and chance 0.25 does
                // so about one time in four.
                if (Random.value <= chance)
                {
                    Immobilized immobilized = (Immobilized)StatusEffectIndex.MakeStatusEffect(StatusEffectIndex.IMMOBILIZED);
                    immobilized.Init(count);
                    target.GetComponent<ActiveEffects>().AddStatusEffect(immobilized);
                }
            }
        }

        return Succeed();
    }
}
