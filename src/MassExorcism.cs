/*
 * Handles every actor in the caster's field of view whose faction relation with the caster's team
 * is 0. A target is removed outright when its hit points are within purgeLimit; otherwise it is
 * attacked and, if it survives, pushed away from the caster by distance cells. Targets are handled
 * farthest first, and a shared futurePositions list of occupied and landing cells keeps pushes
 * from ending on a taken cell. A blocked push is rerouted by MoveSomewhere. Pushes the player can
 * see are animated through MassExorcismAnimated.Push; the rest happen at once.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class MassExorcism : GarravexAction
{
    private MassExorcismAnimated animatedAction;
    private int distance;
    private int purgeLimit;
    private Dice damage;
    private bool scales;
    private float pushTime;

    /// <summary>
    /// A neighbour cell with its distance from the push origin, used to rank detour steps.
    /// </summary>
    private struct DistancePoint
    {
        public Vector2 point;
        public Vector2 point3;
        public float distance;

        public DistancePoint(int x, int y, Vector2 awayFrom)
        {
            this.point = new Vector2 (x, y);
            this.point3 = new Vector3 (x, y);
            this.distance = Vector2.Distance (awayFrom, point);
        }
    }

    public MassExorcism(MassExorcismAnimated animatedAction, int distance, Dice damage, int purgeLimit, float pushTime, bool scales, float duration)
    {
        this.animatedAction = animatedAction;
        this.distance = distance;
        this.damage = damage;
        this.purgeLimit = purgeLimit;
        this.scales = scales;
        this.pushTime = pushTime;
        this.duration = duration;
    }

    public override ActionResult OnPerform()
    {
        // At the top level the progression number raises both the damage shift and purgeLimit.
        if (scales) {
            damage = new Dice (damage);
            int improvement = actor.characterProgression.AbilityScalingNumber ();
            damage.shift += improvement;
            purgeLimit += improvement;
        }

        Level level = actor.game.level;
        Vector3 actorPos = actor.transform.position;
        int team = actor.brain.GetTeam ();
        List<Actor> enemies = new List<Actor>();
        foreach (var other in actor.ActorsInFov ()) {
            // Actors whose relation entry is nonzero are skipped.
            if (Constants.FACTIONS_RELATIONS [team, other.brain.GetTeam ()] != 0) {
                continue;
            }
            enemies.Add (other);
        }
        if (enemies.Count > 0) {
            // The comparator compares b to a, so farther targets come first: distances 1, 4 and 2
            // are handled in the order 4, 2, 1.
            enemies.Sort (delegate (Actor a, Actor b) {
                return Vector3.Distance (actorPos, b.transform.position).CompareTo (Vector3.Distance (actorPos, a.transform.position));
            });
            List<Vector2> futurePositions = new List<Vector2> ();
            // Cells of actors that are not targets are reserved so that no push ends on them.
            foreach (var other in level.GetActors()) {
                if (!enemies.Contains (other)) {
                    futurePositions.Add (new Vector2 (other.transform.position.x, other.transform.position.y));
                }
            } 
            foreach (var enemy in enemies) {
                // Banishing deals damage equal to the current hit points with damage type Other;
                // an unseen target is logged under a generic name.
                if (enemy.status.canDie && enemy.stats.hp.currentValue <= purgeLimit) {
                    enemy.TakeDamage (this, actor, enemy.stats.hp.currentValue, Attack.DamageType.Other);
                    string name = enemy.visibility.playerVisible ? enemy.GetName () : LocalizationManager.instance.GetLocalizedValue ("invisible_actor_name");
                    EventManager.TriggerEvent ("log", new Dictionary<string, object> {
                        { "message", LocalizationManager.instance.GetLocalizedValue("exorcism_banished") },
                        { "_subject", actor.GetName () }, { "_object", name }, { "isPlayer", actor.brain.IsPlayer () }
                    });
                    continue;
                }
                // The attack uses the maximum to-hit, and there is no push when the base damage
                // was at least the hit points before the hit.
                var attack = new Attack (damage.Roll (), Attack.MAX_TO_HIT, Attack.DamageType.Other);
                attack.toHit = Attack.MAX_TO_HIT;
                var hpBeforeHit = enemy.stats.hp.currentValue;
                attack.Perform (this, actor, enemy);
                if (attack.baseDamage >= hpBeforeHit)
                    continue;

                Vector3 enemyPos = enemy.transform.position;
                // The offset is the unit direction times distance, with each component rounded
                // away from zero. An enemy at (3,1) from a caster at (0,0) with distance 1 gives
                // (0.95,0.32), rounded to (1,1), so the destination is (4,2).
                Vector3 direction = (enemyPos - actorPos).normalized * distance;
                direction.x = direction.x < 0 ? Mathf.Floor (direction.x) : Mathf.Ceil (direction.x);
                direction.y = direction.y < 0 ? Mathf.Floor (direction.y) : Mathf.Ceil (direction.y);
                Vector3 dest = enemyPos + direction;
                Vector2[] path = Brezenham.MakeLine (enemyPos, dest, false);
                // The first cell that is blocked or reserved hands the path up to the cell before
                // it to MoveSomewhere, which rewrites the rest.
                for (int step = 1; step < path.Length; step++) {
                    if (!enemy.CanOccupy (path [step]) || futurePositions.Contains(path[step])) {
                        MoveSomewhere (path, step - 1, actorPos, enemy, futurePositions);
                        break;
                    }
                }
                if (game.SeenByThePlayer (path)) {
                    animatedAction.StartCoroutine (animatedAction.Push (enemy, path));
                    // The side-effect event carries twice the push duration: cells × pushTime × 2.
                    EventManager.TriggerEventOneArg ("side effect", path.Length * pushTime * 2.0f);
                } else {
                    enemy.SetPosition (path [path.Length - 1], true);
                }
                // The landing cell is reserved for the targets handled after this one.
                futurePositions.Add (path [path.Length - 1]);
            }
            level.DirtyUnitVisibility ();
            level.RegeneratePathsAroundPoint (actorPos);
        }
        return Succeed ();
    }

    /// <summary>
    /// Rewrites path from index step onward without changing its length. It picks the neighbour of
    /// path[step] farthest from awayFrom that is farther than the current cell, can be occupied, is
    /// not reserved and is not the previous cell, writes it at step + 1 and recurses. When no
    /// neighbour qualifies, every later entry repeats path[step], so the last entry is always the
    /// landing cell.
    /// </summary>
    private void MoveSomewhere(Vector2[] path, int step, Vector2 awayFrom, Actor actor, List<Vector2> futurePositions)
    {
        // Reaching the final index ends the recursion.
        if (step == path.Length - 1)
            return;
        int length = path.Length;
        Vector2 current = path[step];
        float distance = Vector2.Distance (awayFrom, current);
        var borders = FOV.SquareBorder ((int)current.x, (int)current.y, 1);
        List<DistancePoint> candidates = new List<DistancePoint>();
        for (int i = 0, borderCount = borders.GetLength (0); i < borderCount; i++) {
            candidates.Add (new DistancePoint (borders [i, 0], borders [i, 1], awayFrom));
        }
        candidates.Sort (delegate(DistancePoint a, DistancePoint b) {
            // The sort is descending, so the farthest neighbour is tried first.
            return b.distance.CompareTo (a.distance);
        });
        bool moved = false;
        foreach (var candidate in candidates) {
            if (step == 0 || (step > 0 && candidate.point != path[step - 1])) {
                if (candidate.distance > distance && actor.CanOccupy (candidate.point) && !futurePositions.Contains(candidate.point)) {
                    step += 1;
                    path [step] = candidate.point;
                    MoveSomewhere (path, step, awayFrom, actor, futurePositions);
                    moved = true;
                    break;
                }
            }
        }
        if (!moved) {
            for (int i = step + 1; i < length; i++) {
                path [i] = path [step];
            }
        }
    }
}
