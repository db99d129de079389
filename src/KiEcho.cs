/*
 * Spawns echo yokai on free cells around the caster, each given the caster, its own damage roll
 * and a lifetime. Cells come from openSpace, which must be filled before OnPerform; KiEchoAnimated
 * fills it when checking whether the ability can be used. Cells within distance 2 are used first,
 * and other cells fill any shortfall.
 */
using System.Collections.Generic;
using UnityEngine;

public class KiEcho : GarravexAction
{
    /// <summary>
    /// Candidate free cells. The scan below stops at the first cell farther than 2, so it relies on
    /// nearer cells coming first.
    /// </summary>
    public List<Vec2d> openSpace;

    private GameObject echoPrefab;
    private Dice echoDamage;
    private int echoCount;
    private int echoLifetime;
    private bool scales;

    public KiEcho(GameObject echoPrefab, Dice echoDamage, int echoCount, int echoLifetime, bool scales, float duration)
    {
        this.echoPrefab = echoPrefab;
        this.echoDamage = echoDamage;
        this.echoCount = echoCount;
        this.echoLifetime = echoLifetime;
        this.scales = scales;
        this.duration = duration;
    }

    public override ActionResult OnPerform()
    {
        if (scales) {
            echoDamage = new Dice (echoDamage);
            echoDamage.shift += actor.characterProgression.AbilityScalingNumber();
        }
        
        Level level = actor.game.level;
        Vector3 actorPos = actor.transform.position;
        List<Vec2d> space = new List<Vec2d> ();
        // Only the first twelve cells are examined; a cell at exactly distance 2 is neither taken
        // nor ends the scan.
        int maxSearch = Mathf.Min(12,openSpace.Count);
        for (int i = 0; i < maxSearch; i++) {
            float distance = Vector3.Distance (openSpace[i].ToVector3 (), actorPos);
            if (distance > 2f)
                break;
            if (distance < 2f)
                space.Add (openSpace[i]);
        }
        // When too few near cells exist, further openSpace cells not already chosen are appended
        // in order until echoCount is reached.
        if (space.Count < echoCount) {
            foreach (var cell in openSpace) {
                if (!space.Contains (cell)) {
                    space.Add (cell);
                    if (space.Count == echoCount)
                        break;
                }
            }
        }
        // No more echoes than cells; random picks that land on an already used position are drawn
        // again.
        int count = Mathf.Min (echoCount, space.Count);
        int spawnedCount = 0;
        List<Vector3> candidates = new List<Vector3> ();
        while (spawnedCount < count) {
            Vector3 spawnPosition = space [Random.Range (0, space.Count)].ToVector3 ();
            if (candidates.Contains (spawnPosition))
                continue;
            spawnedCount++;
            candidates.Add (spawnPosition);
            var echo = YokaiIndex.MakeYokai (echoPrefab, spawnPosition);
            ((HibikiBrain)echo.brain).Init (actor, echoDamage.Roll(), echoLifetime);
            echo.InitOnLevel (game, level, spawnPosition);
        }
        // Echoes are visible only after a refresh, so the player's field of view is recomputed
        // when the caster is visible.
        if (actor.visibility.playerVisible) {
            level.DirtyUnitVisibility ();
            level.RefreshVisibility (game.playerMonster.fov);
        }
        return Succeed ();
    }
}
