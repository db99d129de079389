using UnityEngine;
using WelneTro.Locale;

/// <summary>
/// Resolves a fireball along a trajectory set before OnPerform. Each actor reached is attacked with
/// freshly rolled damage and, on a hit, has a 50% chance to be set on fire. When the player can see
/// the trajectory, the fireball prefab is spawned and animated, and hits are resolved from the
/// trajectory follower's callback. Otherwise the positions are walked at once through OnFireHit.
/// </summary>
public class ConjureFire : GarravexAction
{
    /// <summary>
    /// Set by ConjureFireAnimated.OnTargetSelected, which only stores a non-empty trajectory.
    /// </summary>
    public Vector2[] trajectory;
    private GameObject fireball;
    private Dice fireballDamage;
    private int fireballToHit;
    private Dice onFireDamage;
    private int onFireTurns;
    private bool scales;
    private int currentToHit;

    public ConjureFire(GameObject fireball, Dice fireballDamage, int fireballToHit, Dice onFireDamage, int onFireTurns, bool scales, float duration)
    {
        this.fireball = fireball;
        this.fireballDamage = fireballDamage;
        this.fireballToHit = fireballToHit;
        this.onFireDamage = onFireDamage;
        this.onFireTurns = onFireTurns;
        this.scales = scales;
        this.duration = duration;
    }

    public override ActionResult OnPerform()
    {
        if(scales)
        {
            int scalingAbilityPoints = actor.characterProgression.AbilityScalingNumber();
            fireballDamage = new Dice(fireballDamage);
            fireballDamage.shift += scalingAbilityPoints;
            onFireTurns += scalingAbilityPoints;
        }
        // Computed before either branch, so the animated callback and OnFireHit use the same
        // to-hit: the ability's bonus plus the caster's stat.
        currentToHit = fireballToHit + actor.stats.ToHit();
        if(game.SeenByThePlayer(trajectory))
        {
            GameObject fireballInstance = GameObject.Instantiate(fireball, Vector3.zero, Quaternion.identity);
            FollowContinousTrajectory followTrajectory = fireballInstance.GetComponent<FollowContinousTrajectory>();
            // Flight time grows with trajectory length; 8 positions take 8 × 0.075 = 0.6 seconds.
            float time = trajectory.Length * FLYING_TIME;
            // The callback reads fireballDamage and currentToHit when each obstacle is reached,
            // and it returns to the follower whether that attack hit.
            followTrajectory.Init(trajectory, time, delegate(Actor obstacle, int trajectoryIndex) {
                Attack attack = new Attack(fireballDamage.Roll(), currentToHit, true);
                Attack.Info attackInfo = attack.Perform(this, actor, obstacle);
                if(attackInfo.hit && UnityEngine.Random.value < 0.5f)
                {
                    DamageEachTurn onFire = (DamageEachTurn) StatusEffectIndex.MakeStatusEffect(StatusEffectIndex.ON_FIRE);
                    onFire.Init(actor, onFireDamage, onFireTurns);
                    obstacle.GetComponent<ActiveEffects>().AddStatusEffect(onFire);
                }
                return attackInfo.hit;
            }, false, actor.game.level);
            followTrajectory.SetDirectional(actor.transform.position);
        }
        else
        {
            Actor flameTarget = null;
            // Without animation, a miss lets the loop go on to the next position, and the first
            // hit stops it.
            foreach(Vector2 position in trajectory)
            {
                flameTarget = game.level.ActorAt(position);
                if(flameTarget != null && OnFireHit(flameTarget))
                {
                    break;
                }
            }
        }
        return Succeed();
    }

    private bool OnFireHit(Actor obstacle)
    {
        Attack attack = new Attack(fireballDamage.Roll(), currentToHit, true);
        Attack.Info attackInfo = attack.Perform(this, actor, obstacle);
        if(attackInfo.hit && Random.value < 0.5f)
        {
            DamageEachTurn onFire = (DamageEachTurn) StatusEffectIndex.MakeStatusEffect(StatusEffectIndex.ON_FIRE);
            onFire.Init(actor, onFireDamage, onFireTurns);
            obstacle.GetComponent<ActiveEffects>().AddStatusEffect(onFire);
        }
        return attackInfo.hit;
    }

    public static float FLYING_TIME = 0.075f;
}
