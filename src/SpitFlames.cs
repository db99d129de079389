/*
 * Breathes a line of fire along a precomputed trajectory. When the player can see the line, a
 * breath sprite is spawned at the first point, mirrored and turned to match the direction. Whether
 * seen or not, one fire cloud is then scheduled per trajectory point, each starting a little later
 * than the last. The coroutines run on the owning SpitFlamesAnimated component.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpitFlames : GarravexAction
{
    /// <summary>
    /// Host for StartCoroutine; the fire-cloud coroutines run on this component.
    /// </summary>
    private SpitFlamesAnimated animatedAction;
    public Vector2[] trajectory;

    private GameObject fireBreath;
    private GameObject fireCloud;
    private Dice fireDamage;
    private int fireDuration;
    private float fireDelay;
    private bool scales;

    public SpitFlames(SpitFlamesAnimated animatedAction, GameObject fireBreath, GameObject fireCloud, Dice fireDamage, int fireDuration, float fireDelay, bool scales, float duration)
    {
        this.animatedAction = animatedAction;
        this.fireBreath = fireBreath;
        this.fireCloud = fireCloud;
        this.fireDamage = fireDamage;
        this.fireDuration = fireDuration;
        this.fireDelay = fireDelay;
        this.scales = scales;
        this.duration = duration;
    }

    public override ActionResult OnPerform()
    {
        if (scales)
        {
            fireDamage = new Dice(fireDamage);
            fireDamage.shift += actor.characterProgression.AbilityScalingNumber();
        }

        if (game.SeenByThePlayer(trajectory))
        {
            // trajectory must hold at least one point here, since the sprite is placed at its
            // first point.
            GameObject sprite = GameObject.Instantiate(fireBreath, trajectory[0], Quaternion.identity);
            if (!actor.facingRight)
            {
                sprite.transform.localScale = new Vector3(-1f, 1f, 1f);
            }

            Vector2 direction = trajectory[0] - new Vector2(actor.transform.position.x, actor.transform.position.y);
            // Vertical lines rotate the sprite a quarter turn about z, with the sign flipped when
            // facing left. For example, facing right and aiming up gives 90 degrees; facing right
            // and aiming down gives -90.
            if (direction.y > 0)
            {
                int angle = actor.facingRight ? 90 : -90;
                sprite.transform.localRotation = Quaternion.AngleAxis(angle, new Vector3(0f, 0f, 1.0f));
            }
            else if (direction.y < 0)
            {
                int angle = actor.facingRight ? -90: 90;
                sprite.transform.localRotation = Quaternion.AngleAxis(angle, new Vector3(0f, 0f, 1.0f));
            }

            Effect effect = sprite.GetComponent<Effect>();
            effect.Init(actor, actor.game.level);
        }

        // Point t-1 waits fireDelay × t. With a delay of 0.05 and three points, clouds appear at
        // 0.05, 0.10 and 0.15 seconds.
        for (int t = 1; t <= trajectory.Length; t++)
        {
            animatedAction.StartCoroutine(MakeFire(fireDelay * t, trajectory[t - 1]));
        }

        return Succeed();
    }

    /// <summary>
    /// Waits the given delay, then creates a fire cloud at pos with this action's duration and
    /// damage, and registers it on the level.
    /// </summary>
    public System.Collections.IEnumerator MakeFire(float delay, Vector3 pos)
    {
        yield return new WaitForSeconds(delay);

        FireCloud fc = EffectIndex.MakeEffect(fireCloud, pos).GetComponent<FireCloud>();
        fc.Init(actor, fireDuration, fireDamage, actor.game.level);
        actor.game.level.AddEffect(fc);
    }
}
