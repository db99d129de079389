/*
 * Builds a ToweringTrees action from the per-level count. The cast is refused when vegetation
 * already grows on the actor's tile, where the tree would be planted. In that case a log message
 * is shown only for the player.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ToweringTreesAnimated : AbilityAction {

    private const string CLIP_NAME = "SummonTrees";

    public int[] count;

    public override void Init(params object[] args) {
        action = new ToweringTrees(count[ability.level], FindActionDuration(CLIP_NAME));
    }

    protected override bool OnCanPerform(bool isPlayer, Actor actor) {
        Level level = actor.game.level;
        Vector3 actorPosition = actor.transform.position;
        EffectPile spaceUnderActor = level.EffectsAt(actorPosition);
        if (spaceUnderActor != null && spaceUnderActor.ContainsType(EffectType.VEGETATION)) {
            if (isPlayer) {
                EventManager.TriggerEvent("log", new Dictionary<string, object>() { { "message", LocalizationManager.instance.GetLocalizedValue("already_growing") } });
            }
            return false;
        }
        return true;
    }

    public override string FillInTheBlanks(string description, int index) {
        // The description placeholder takes the per-level count.
        return String.Format(description, count[index]);
    }
}
