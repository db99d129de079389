/*
 * Summons a kodama onto a pile of bones at the chosen placement and caps how many summons the
 * caster keeps. It scans the level for summoned actors whose summoner index matches the caster's.
 * It keeps the first of them up to one fewer than the count and destroys the rest. It then
 * consumes a pile of bones and creates the new summon with the caster's level and team.
 */
using System.Collections.Generic;
using UnityEngine;

public class Mitosis : GarravexAction {

    public Vector2 placement;
    
    private GameObject kodamaPrefab;
    private int kodamaCount;

    public Mitosis(GameObject kodamaPrefab, int kodamaCount, float duration) {
        this.kodamaPrefab = kodamaPrefab;
        this.kodamaCount = kodamaCount;
        this.duration = duration;
    }

    public override ActionResult OnPerform() {
        Level level = actor.game.level;
        int actorIndex = actor.actorIndex;
        
        List<Actor> kodamasToDestroy = new List<Actor>();
        // Starts at one to reserve a slot for the summon created below. For example, with a count
        // of 3 the first two existing summons stay and any later ones are removed.
        int numberOfKodamasAlive = 1;
        foreach (Actor a in level.GetActors()) {
            if (a.status.isSummoned) {
                Summoned s = (Summoned)a.GetComponent<ActiveEffects>().GetStatusEffect(StatusEffectIndex.SUMMONED);
                if (s != null && s.summonerIndex == actorIndex) {
                    if (numberOfKodamasAlive == kodamaCount) {
                        kodamasToDestroy.Add(a);
                    }
                    else {
                        numberOfKodamasAlive++;
                    }
                }
            }
        }
        
        foreach (Actor kodamaToDestroy in kodamasToDestroy) {
            level.RemoveActor(kodamaToDestroy);
            kodamaToDestroy.status.isDead = true;
            Object.Destroy(kodamaToDestroy.gameObject);
        }

        Pile itemOnTheGround = level.ItemsAt(new Vec2d(placement));
        // With no items at the placement nothing is summoned, though extra summons have already
        // been removed.
        if (itemOnTheGround == null) {
            return Succeed();
        }
        foreach (Item i in itemOnTheGround.GetItems()) {
            if (i.itemIndex == ItemIndex.PILE_OF_BONES) {
                level.RemoveItem(i);
                Object.Destroy(i.gameObject);
                // Only the first pile of bones found is removed.
                break;
            }
        }
        
        Actor kodama = YokaiIndex.MakeYokai(kodamaPrefab, new Vector3(placement.x, placement.y));
        kodama.characterProgression.SetLevel(actor.characterProgression.level);
        kodama.brain.SetTeam(actor.Team);
        kodama.InitOnLevel(game, level, new Vector3(placement.x, placement.y));
        
        Summoned summoned = (Summoned)StatusEffectIndex.MakeStatusEffect(StatusEffectIndex.SUMMONED);
        summoned.Init(actor, actorIndex, 0);
        kodama.GetComponent<ActiveEffects>().AddStatusEffect(summoned);
        return Succeed();
    }
}
