/*
 * Spends the actor's skill points on a beam along the trajectory, and the amount spent becomes the
 * damage. If the player can see the path, a beam object chosen by trajectory length is spawned. It
 * is flipped and rotated to match the aim, then given the actors on the path. Otherwise each actor
 * on the path is attacked directly.
 */
using System.Collections.Generic;
using UnityEngine;

public class AuraRailgun : GarravexAction {
    
    public Vector2[] trajectory;
    
    private GameObject[] beams;
    
    private int limit;

    public AuraRailgun(GameObject[] beams, int limit, float duration) {
        this.beams = beams;
        this.limit = limit;
        this.duration = duration;
    }

    public override ActionResult OnPerform() {
        Vector3 actorPos = actor.transform.position;
        Level level = actor.game.level;
        int d = actor.stats.sp.currentValue;
        // A limit of zero or less means no cap. For example, 12 SP with limit 5 spends and deals
        // 5, while with limit 0 it spends 12.
        if (limit > 0) {
            d = Mathf.Min(d, limit);
        }
        actor.stats.sp.Change(-d);
        if (game.SeenByThePlayer(trajectory)) {
            // Beam prefabs are indexed by trajectory length, so the array needs an entry for every
            // length the targeting can produce.
            GameObject beam = Object.Instantiate(beams[trajectory.Length], actorPos, Quaternion.identity);
            if (!actor.facingRight) {
                beam.transform.localScale = new Vector3(-1f, 1f, 1f);
            }
            Vector2 direction = trajectory[0] - new Vector2(actorPos.x, actorPos.y);
            // Only vertical aim rotates the beam. The angle's sign depends on facing because a
            // left-facing beam is mirrored.
            if (direction.y > 0f) {
                int angle = actor.facingRight ? 90 : -90;
                beam.transform.localRotation = Quaternion.AngleAxis((float)angle, new Vector3(0f, 0f, 1f));
            } else if (direction.y < 0f) {
                int angle = actor.facingRight ? -90 : 90;
                beam.transform.localRotation = Quaternion.AngleAxis((float)angle, new Vector3(0f, 0f, 1f));
            }
            List<Actor> actorsInPath = new List<Actor>();
            foreach (Vector2 v in trajectory) {
                Actor obstacle = level.ActorAt(v);
                if (obstacle != null) {
                    actorsInPath.Add(obstacle);
                }
            }
            AuraBeam auraBeam = beam.GetComponent<AuraBeam>();
            auraBeam.Init(actor, actorsInPath, d, level);
        } else {
            int toHit = actor.stats.ToHit();
            foreach (Vector2 v2 in trajectory) {
                Actor obstacle = level.ActorAt(v2);
                if (obstacle != null) {
                    Attack attack = new Attack(d, toHit, true);
                    attack.Perform(this, actor, obstacle);
                }
            }
        }
        return Succeed();
    }
}
