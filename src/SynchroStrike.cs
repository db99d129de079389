/*
 * Sends tengu summons to attack visible hostiles from neighbouring tiles. It refreshes the hostile
 * list and collects free adjacent tiles the actor could occupy, each assigned to the first hostile
 * that claimed it. It shuffles those tiles and spawns a random tengu on each until the count runs
 * out. Each tengu gets the actor's current damage and to-hit.
 */
using System.Collections.Generic;
using UnityEngine;

public class SynchroStrike : GarravexAction {

    private GameObject[] tengu;
    private int tenguCount;
    private ListUtil listUtil;
    private List<Actor> visibleHostiles;

    public SynchroStrike(GameObject[] tengu, int tenguCount, List<Actor> visibleHostiles, float duration) {
        this.tengu = tengu;
        this.tenguCount = tenguCount;
        this.duration = duration;
        this.visibleHostiles = visibleHostiles;

        listUtil = new ListUtil();
    }

    public override ActionResult OnPerform() {
        Level level = actor.game.level;
        Dictionary<Vector3, Actor> hostilesByTargetTile = new Dictionary<Vector3, Actor>();

        // Reuses the list passed in and creates one only when none was given.
        if (visibleHostiles == null) {
            visibleHostiles = new List<Actor>();
        }
        actor.VisibleHostiles(visibleHostiles);

        List<Vector3> placements = new List<Vector3>();

        foreach (Actor hostile in visibleHostiles) {
            foreach (Vec2d dir in SquareGrid.DIRS) {
                Vector3 target = new Vector3(dir.x, dir.y, 0) + hostile.transform.position; 
                if (actor.CanOccupy(target)) {
                    Actor occupant = level.ActorAt(target);
                    // The actor's own tile counts as free, so a tengu may be placed where the
                    // caster stands beside a hostile.
                    if (occupant == null || occupant == actor) {
                        if (!hostilesByTargetTile.ContainsKey(target)) {
                            hostilesByTargetTile.Add(target, hostile);
                            placements.Add(target);
                        }
                    }
                }
            }
        }
        listUtil.Shuffle(placements);

        foreach (Vector3 p in placements) {
            Actor hostile = hostilesByTargetTile[p];
            GameObject summon = Object.Instantiate(tengu[Random.Range(0, tengu.Length)], p, Quaternion.identity);
          
            // Flips the tengu horizontally when its hostile lies to the left of its tile.
            if (hostile.transform.position.x < p.x) {
                summon.transform.localScale = new Vector3(-1f, 1f, 1f);
            }
            summon.GetComponent<Tengu>().Init(actor, hostile, actor.stats.Damage(), actor.stats.ToHit(), level);
            // Stops once tenguCount summons are placed. For example, a count of 2 with five
            // placements uses the first two shuffled tiles.
            if (--tenguCount == 0) { break; }
        }

        return Succeed();
    }
}
