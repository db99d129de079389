/*
 * Moves the actor along a precomputed trajectory, attacks any actor met on the way and lands the
 * actor on the last free cell it reached. When the player can see part of the path, a spawned
 * prefab flies along it and calls AfterTravel on each collision and again at the end. Otherwise
 * the path is scanned at once: AfterTravel runs for each occupied cell, or once for the final cell
 * if no cell is occupied. The trajectory field must be set before OnPerform runs.
 */
using System.Collections.Generic;
using UnityEngine;

public class Glide : GarravexAction
{
    /// <summary>
    /// Path cells, set by the caller before performing; indexes into this array are passed to
    /// AfterTravel.
    /// </summary>
    public Vector2[] trajectory;

    private GameObject glidingKasa;
    private Dice damage;
    private bool scales;

    /// <summary>
    /// Seconds spent on each trajectory cell by the animated flight, so a 20-cell path takes 0.2 s.
    /// </summary>
    public static float FLYING_TIME = 0.01f;

    public Glide(GameObject glidingKasa, Dice damage, bool scales, float duration)
    {
        this.glidingKasa = glidingKasa;
        this.damage = damage;
        this.scales = scales;
        this.duration = duration;
    }

    public override ActionResult OnPerform()
    {
        // At the top level a Dice built from the current one replaces it, with the progression
        // bonus added to its shift.
        if (scales) {
            damage = new Dice (damage);
            damage.shift += actor.characterProgression.AbilityScalingNumber();
        }
        if (game.SeenByThePlayer (trajectory)) {
            actor.visibility.SetVisibility (true, false, true);
            GameObject fullFormKasa = GameObject.Instantiate (glidingKasa, Vector3.zero, Quaternion.identity);
            // Mirrors the spawned prefab horizontally when the actor faces left.
            if (!actor.facingRight) {
                fullFormKasa.transform.localScale = new Vector3 (-1, 1, 1);
            }
            FollowContinousTrajectory kasaMover = fullFormKasa.GetComponent<FollowContinousTrajectory>();
            // Flight time is the cell count times FLYING_TIME, and the collision callback hands
            // AfterTravel's hit result back to the mover.
            kasaMover.Init (trajectory, trajectory.Length * FLYING_TIME,
                delegate(Actor obstacle, int trajectoryIndex) {
                    return AfterTravel (obstacle, trajectoryIndex);
                }, false, actor.game.level);
            // The end callback passes the last index, so a flight with no collision still moves
            // the actor.
            kasaMover.SetOnReachedTheEnd (delegate {
                AfterTravel (null, trajectory.Length - 1);
            });
        } else {
            Actor target = null;
            int trajectoryIndex = 0;
            bool hit = false;
            // Every occupied cell triggers AfterTravel, so several actors can be attacked and the
            // actor is repositioned after each one.
            foreach (var tPos in trajectory) {
                target = game.level.ActorAt (tPos);
                if (target != null) {
                    AfterTravel (target, trajectoryIndex);
                    hit = true;
                }
                trajectoryIndex++;
            }
            if (!hit) {
                AfterTravel (null, trajectory.Length - 1);
            }
        }
        return Succeed ();
    }

    /// <summary>
    /// Attacks target if there is one, then, for paths of two or more cells, places the actor on
    /// the cell at trajectoryIndex or the nearest earlier cell that is free and traversable;
    /// returns whether the attack hit.
    /// </summary>
    private bool AfterTravel(Actor target, int trajectoryIndex)
    {
        bool moveSelf = trajectory.Length > 1 && trajectoryIndex >= 0;
        bool hit = false;
        if (target != null)
        {
            int damagePoints = 0;
            // The bonus grows with the distance travelled: a hit at index 4 adds 5 to the roll.
            if (moveSelf)
                damagePoints = trajectoryIndex + 1;
            Attack attack = new Attack (damage.Roll () + damagePoints, Attack.MAX_TO_HIT);
            var attackInfo = attack.Perform (this, actor, target);
            hit = attackInfo.hit;
            if (hit) {
                // On a hit the actor takes half the damage it dealt, rounded down by integer
                // division, so 7 damage costs it 3.
                int selfDamage = attackInfo.damage / 2;
                actor.TakeDamage (this, actor, selfDamage);
                if (actor.visibility.playerVisible) {
                    EventManager.TriggerEvent ("log", new Dictionary<string, object> {
                        { "message", LocalizationManager.instance.GetLocalizedValue("takes_damage") },
                        { "_subject", actor.brain.GetName () }, { "_damage", selfDamage.ToString() },
                        { "_unitOfDamage", RussianHorror.GetPlural(selfDamage, LocalizationManager.instance.GetLocalizedValue("points_label"))},
                        { "isPlayer", actor.brain.IsPlayer () }
                    });
                }
            }
        }
        if (moveSelf) {
            Vector3 position = (Vector3)trajectory [trajectoryIndex];
            var std = game.level.ActorAt (position);
            // Steps back along the path past occupied or non-traversable cells; mapLayer is
            // indexed [y, x]. If the target stands on cell 5, the actor lands on cell 4 when that
            // cell is free.
            while (std != null || !game.level.mapLayer [(int)position.y, (int)position.x].traversable) {
                position = (Vector3)trajectory [--trajectoryIndex];
                std = game.level.ActorAt (position);
            }
            // Visibility is marked dirty before the move and paths near the new cell are rebuilt
            // after it.
            game.level.DirtyUnitVisibility ();
            actor.SetPosition (position, true);
            game.level.RegeneratePathsAroundPoint (position);
            if (actor.brain.IsPlayer ()) {
                game.level.RefreshVisibility (actor.fov);
            }
        }
        // Sets visibility with the second argument true; the animated branch set it false when the
        // flight started.
        actor.visibility.SetVisibility (true, true, true);
        return hit;
    }
}
