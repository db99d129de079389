/*
 * Plants a tree effect at the acting character's position and adds it to the level. Before adding
 * it, RemoveExtraEffects is called with one and the per-level patch count.
 */
using UnityEngine;

public class ToweringTrees : GarravexAction {
    
    private int treePatches;

    public ToweringTrees(int treePatches, float duration) {
        this.treePatches = treePatches;
        this.duration = duration;
    }

    public override ActionResult OnPerform() {
        Level level = actor.game.level;
        Vector3 actorPosition = actor.transform.position;

        KodamaTree kTree = (KodamaTree)EffectIndex.MakeEffect(EffectIndex.KODAMA_TREE, actorPosition);
        kTree.Init(actor, level);
        kTree.RemoveExtraEffects(1, treePatches);

        level.AddEffect(kTree);
        return Succeed();
    }
}
