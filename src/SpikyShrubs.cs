/*
 * Spawns damaging shrubs on open tiles supplied through openSpace, up to the patch count. Each
 * slot picks at random among the current tile and the following tiles at a similar distance from
 * the actor. It clears ground effects there and gives the shrub a random skin. It then initializes
 * the shrub with the damage dice.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpikyShrubs : GarravexAction {

    public List<Vector3> openSpace;
    
    private Sprite[] shrubSkins;
    private Dice damage;
    private int shrubPatches;
    private bool scales;

    public SpikyShrubs(Sprite[] shrubSkins, Dice damage, int shrubPatches, bool scales, float duration) {
        this.shrubSkins = shrubSkins;
        this.damage = damage;
        this.shrubPatches = shrubPatches;
        this.scales = scales;
        this.duration = duration;
    }

    public override ActionResult OnPerform() {
        if (scales) {
            // The shift is applied to a new Dice, leaving the one passed to the constructor
            // unshifted.
            damage = new Dice(damage);
            damage.shift += actor.characterProgression.AbilityScalingNumber();
        }

        Level level = actor.game.level;
        EffectPile pile = null;

        // For example, 4 patches over 6 open tiles spawn 4, and over 2 tiles spawn 2.
        int shrubsToBeSpawned = Mathf.Min(shrubPatches, openSpace.Count);
        Vector3 actorPosition = actor.transform.position;
        for (int i = 0; i < shrubsToBeSpawned; i++) {
            Vector3 p = openSpace[i];
            float dist = Vector3.Distance(actorPosition, p);
            List<Vector3> similarInDistance = new List<Vector3>();

            for (int j = i + 1; j < openSpace.Count; j++) {
                // Collects the following tiles within one unit of the same distance and stops at
                // the first that isn't. The random pick therefore stays within one distance band.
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

            KodamaShrub kShrub = (KodamaShrub)EffectIndex.MakeEffect(EffectIndex.KODAMA_SHRUB, p);
            kShrub.GetComponent<SpriteRenderer>().sprite = shrubSkins[Random.Range(0, shrubSkins.Length)];
            kShrub.Init(actor, damage, level);
            // Only the first shrub calls RemoveExtraEffects, passing the patch count for both
            // arguments.
            if (i == 0) {
                kShrub.RemoveExtraEffects(shrubPatches, shrubPatches);
            }
                
            level.AddEffect(kShrub);
        }

        return Succeed();
    }
}
