/*
 * Fires a projectile attack along `trajectory`. When game.SeenByThePlayer(trajectory) is false, it
 * resolves instantly by walking the path and stopping at the first hit. When it is true, it starts
 * `projectiles` staggered coroutines on the owning KiArrowAnimated. LaunchArrow spawns a
 * projectile that follows the path and attacks anything it meets. Its damage multiplier rises for
 * every solid tile crossed, and the sprite recolours each time. currentToHit is computed in
 * OnPerform and read by LaunchArrow, so OnPerform must run first.
 */
using UnityEngine;

public class KiArrow : GarravexAction
{
    /// <summary>
    /// Seconds of flight per trajectory square. It is a public static, so a change affects every
    /// arrow.
    /// </summary>
    public static float FLYING_TIME = 0.05f;

    public Vector2[] trajectory;
    private KiArrowAnimated animatedAction;
    private GameObject arrow;
    private Dice damage;
    private int toHit;
    private int projectiles;
    private float arrowDelay;
    private Color[] colours;
    private bool scales;
    private int currentToHit;

    public KiArrow(KiArrowAnimated animatedAction,
                     Dice damage,
                     int toHit,
                     int projectiles,
                     GameObject arrow,
                     float arrowDelay,
                     Color[] colours,
                     bool scales,
                     float duration)
	{
        this.animatedAction = animatedAction;
        this.damage = damage;
        this.toHit = toHit;
        this.projectiles = projectiles;
        this.arrowDelay = arrowDelay;
        // The base duration already includes one square's flight time.
        this.duration = duration + FLYING_TIME;
        this.arrow = arrow;
        this.colours = colours;
        this.scales = scales;
    }

	public override ActionResult OnPerform()
	{
        if (scales)
        {
            damage = new Dice(damage);
            // Integer division halves the scaling: a scaling number of 5 adds 2.
            damage.shift += actor.characterProgression.AbilityScalingNumber() / 2;
        }

        currentToHit = toHit + actor.stats.ToHit();

        if (!game.SeenByThePlayer(trajectory))
        {
            Actor target = null;
            foreach (Vector2 position in trajectory)
            {
                target = game.level.ActorAt(position);
                if (target != null)
                {
                    // Misses let the search continue to the next occupied square; only the first
                    // hit ends it.
                    Attack attack = new Attack(damage.Roll(), currentToHit, true);
                    if (attack.Perform(this, actor, target).hit)
                    {
                        break;
                    }
                }
            }
        } else
        {
            // Delayed action
            for (int i = 0; i < projectiles; i++)
            {
                // Arrows are staggered by arrowDelay: with arrowDelay 0.2 and 3 projectiles, the
                // delays are 0, 0.2 and 0.4.
                animatedAction.StartCoroutine(animatedAction.LaunchArrow(arrowDelay * i));
            }
        }

		return Succeed();
    }

    public void LaunchArrow()
    {
        GameObject proj1 = Object.Instantiate(arrow, Vector3.zero, Quaternion.identity);

        Level level = actor.game.level;

        SpriteRenderer arrowSprite = proj1.GetComponent<SpriteRenderer>();

        // This local is captured by both callbacks below, so each launched arrow keeps its own
        // multiplier.
        int arrowDamageFactor = 1;
        // Projectile follows trajectory
        FollowContinousTrajectory followContTrajectory = proj1.GetComponent<FollowContinousTrajectory>();
        // For example, 5 squares give 5 × 0.05 = 0.25 seconds.
        float flyingTime = trajectory.Length * FLYING_TIME;
        // Each launch lengthens the action's duration by its own flight time.
        duration += flyingTime;
        followContTrajectory.Init(trajectory,
                                    flyingTime,
                                    (Actor obstacle, int trajectoryIndex) =>
                                    {
                                        // Damage is multiplied by the solid tiles crossed so far
                                        // plus one: a roll of 4 after one wall gives 8.
                                        Attack attack = new Attack(damage.Roll() * arrowDamageFactor,
                                                                    currentToHit,
                                                                    true);
                                        return attack.Perform(this, actor, obstacle).hit;
                                    },
                                    (int step) =>
                                    {
                                        // A square counts as solid only when it is neither
                                        // traversable nor shoot-through; mapLayer is indexed [y,
                                        // x].
                                        if (!level.mapLayer[(int)trajectory[step].y, (int)trajectory[step].x].traversable
                                            && !level.mapLayer[(int)trajectory[step].y, (int)trajectory[step].x].canShootThrough)
                                        {
                                            arrowDamageFactor++;
                                            // The first solid tile uses colours[0], so `colours`
                                            // needs an entry for every solid tile an arrow can
                                            // cross.
                                            arrowSprite.color = colours[arrowDamageFactor - 2];
                                        }
                                    },
                                    false,
                                    actor.game.level);
        followContTrajectory.SetDirectional(actor.transform.position);
    }
}
