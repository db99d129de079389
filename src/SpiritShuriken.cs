/*
 * Throws a dart along a precomputed trajectory. When the player can see the path, a prefab flies
 * it and calls OnDartHit for each obstacle it meets. Otherwise the trajectory is walked at once,
 * stopping at the first actor the attack hits. Each hit deals normal attack damage and also lowers
 * the target's sp by that damage.
 */
using UnityEngine;

public class SpiritShuriken : GarravexAction
{
    public Vector2[] trajectory;

    private GameObject dart;
    private Dice damage;
    private int toHit;
    private bool scales;

    /// <summary>
    /// Stored here rather than kept local because the flying dart calls OnDartHit later, after
    /// OnPerform has returned.
    /// </summary>
    private int currentToHit;

    public static float FLYING_TIME = 0.05f;

    public SpiritShuriken(GameObject dart, Dice damage, int toHit, bool scales, float duration)
    {
        this.dart = dart;
        this.damage = damage;
        this.toHit = toHit;
        this.scales = scales;
        this.duration = duration;
    }

    public override ActionResult OnPerform()
    {
        if (scales)
        {
            // A new Dice carries the scaling shift, so the Dice passed to the constructor stays
            // unshifted.
            damage = new Dice(damage);
            damage.shift += actor.characterProgression.AbilityScalingNumber();
        }
        currentToHit = toHit + actor.stats.ToHit();

        if (game.SeenByThePlayer(trajectory))
        {
            GameObject darted = GameObject.Instantiate(dart, Vector3.zero, Quaternion.identity);
            FollowContinousTrajectory follow = darted.GetComponent<FollowContinousTrajectory>();

            // Flight time grows with path length. For example, 10 points take 10 × 0.05 = 0.5
            // seconds.
            float time = trajectory.Length * FLYING_TIME;
            follow.Init(trajectory, time, delegate(Actor obstacle, int trajectoryIndex)
            { 
                return OnDartHit(obstacle);
            }, false, actor.game.level);
            follow.SetDirectional(actor.transform.position);
        }
        else
        {
            Actor obstacle = null;
            foreach (Vector2 position in trajectory)
            {
                obstacle = game.level.ActorAt(position);
                if (obstacle != null)
                {
                    // A miss lets the dart keep going to the next actor on the path; the first hit
                    // ends the loop.
                    if (OnDartHit(obstacle))
                    {
                        break;
                    }
                }
            }
        }

        return Succeed();
    }

    private bool OnDartHit(Actor obstacle)
    {
        Attack attack = new Attack(damage.Roll(), currentToHit, true);
        Attack.Info info = attack.Perform(this, actor, obstacle);
        if (info.hit)
        {
            // The sp loss uses the damage the attack reported, so it matches the hp damage of that
            // hit.
            obstacle.stats.sp.Change(-info.damage);
        }
        return info.hit;
    }
}
