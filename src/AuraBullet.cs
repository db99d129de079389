/*
 * Fires one projectile along the trajectory, which must be set before performing. Damage is rolled
 * against each actor reached until one is hit. When the player can see the path, a bullet object
 * follows it and reports collisions through a callback. Otherwise the tiles are walked directly,
 * in order.
 */
using UnityEngine;

public class AuraBullet : GarravexAction {

    /// <summary>
    /// Seconds of flight per trajectory tile, so total flight is length times this. For example, 10
    /// tiles give 0.5 s.
    /// </summary>
    public static float FLYING_TIME = 0.05f;
    public Vector2[] trajectory;

    private GameObject bullet;
    private Dice damage;
    private int toHit;
    private int currentToHit; // = this.toHit + character's current ToHit value at time of use
    private bool scales;

    public AuraBullet(GameObject bullet, Dice damage, int toHit, bool scales, float duration) {
        this.bullet = bullet;
        this.damage = damage;
        this.toHit = toHit;
        this.scales = scales;
        this.duration = duration;
    }

    public override ActionResult OnPerform() {
        if (scales) {
            // The shift lands on a new Dice built from the original, not on the instance passed to
            // the constructor.
            damage = new Dice(damage);
            damage.shift += actor.characterProgression.AbilityScalingNumber();
        }

        // The to-hit is fixed once per perform, so every hit roll along the path uses the same
        // value.
        currentToHit = actor.stats.ToHit() + toHit;

        if (game.SeenByThePlayer(trajectory)) {
            GameObject i = Object.Instantiate(bullet, Vector3.zero, Quaternion.identity);
            FollowContinousTrajectory followTrajectory = i.GetComponent<FollowContinousTrajectory>();
            float projectileFlyingTime = trajectory.Length * FLYING_TIME;
            followTrajectory.Init(trajectory, projectileFlyingTime,
                delegate (Actor obstacle, int trajectoryIndex) { return OnBulletHit(obstacle); }, false, actor.game.level);

            followTrajectory.SetDirectional(actor.transform.position);
        } else {
            Actor obstacle = null;
            foreach (Vector2 t in trajectory) {
                obstacle = game.level.ActorAt(t);
                if (obstacle != null) {
                    // A true result means the attack landed, which stops the bullet. A miss lets
                    // it carry on to later tiles.
                    if (OnBulletHit(obstacle)) {
                        break;
                    }
                }
            }
        }
        return Succeed();
    }

    private bool OnBulletHit(Actor obstacle) {
        int d = damage.Roll();
        Attack attack = new Attack(d, currentToHit, true);
        Attack.Info att = attack.Perform(this, actor, obstacle);
        return att.hit;
    }
}
