/*
 * Spawns healing grass on open tiles supplied beforehand through openSpace, up to the patch count.
 * For each slot it picks at random among the current tile and the following tiles at a similar
 * distance from the actor. It clears ground effects there, then adds a grass effect carrying the
 * healing dice.
 */
using System.Collections.Generic;
using UnityEngine;

public class SoftGrass : GarravexAction {

    public List<Vector3> openSpace;
    
    private Dice healing;
    private int grassPatches;
    private bool scales;

    public SoftGrass(Dice healing, int grassPatches, bool scales, float duration) {
        this.healing = healing;
        this.grassPatches = grassPatches;
        this.scales = scales;
        this.duration = duration;
    }

    public override ActionResult OnPerform() {
        if (scales) {
            healing = new Dice(healing);
            healing.shift += actor.characterProgression.AbilityScalingNumber();
        }

        Level level = actor.game.level;
        EffectPile pile = null;

        // Caps spawns at the available tiles. For example, 5 patches with 3 open tiles spawn 3.
        int grassToBeSpawned = Mathf.Min(grassPatches, openSpace.Count);
        Vector3 actorPosition = actor.transform.position;
        for (int i = 0; i < grassToBeSpawned; i++) {
            Vector3 p = openSpace[i];            
            float dist = Vector3.Distance(actorPosition, p);
            List<Vector3> similarInDistance = new List<Vector3>();

            for (int j = i + 1; j < openSpace.Count; j++) {
                // Gathers the run of following tiles whose distance differs by under one unit,
                // stopping at the first that doesn't. This keeps the random pick within one
                // distance band.
                if (Mathf.Abs(dist - Vector3.Distance(actorPosition, openSpace[j])) < 1) {
                    similarInDistance.Add(openSpace[j]);
                }
                else {
                    break;
                }
            }
            similarInDistance.Add(p);
            p = similarInDistance[Random.Range(0, similarInDistance.Count)];

            pile = level.EffectsAt(p);
            if (pile != null) {
                pile.RemoveEffectType(EffectType.GROUND);
            }

            KodamaGrass kGrass = (KodamaGrass)EffectIndex.MakeEffect(EffectIndex.KODAMA_GRASS, p);
            kGrass.Init(actor, healing, level);
            if (i == 0) {
                // Only the first patch calls RemoveExtraEffects, passing the patch count for both
                // arguments.
                kGrass.RemoveExtraEffects(grassPatches, grassPatches);
            }

            level.AddEffect(kGrass);
        }

        return Succeed();
    }
}
