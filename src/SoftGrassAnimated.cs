/*
 * Sets up the healing grass ability and checks that it can be cast. OnCanPerform gathers
 * qualifying visible tiles from the actor's field of view and hands them to the SoftGrass action.
 * It must therefore run after Init, or OnPerform gets no tiles.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SoftGrassAnimated : AbilityAction {

    private const string CLIP_NAME = "SummonGrass";

    public Dice[] healing;
    public int[] grassPatches;

    public override void Init(params object[] args) {
        action = new SoftGrass(healing[ability.level], grassPatches[ability.level], ability.level == Ability.MAX_LEVEL, FindActionDuration(CLIP_NAME));
    }

    protected override bool OnCanPerform(bool isPlayer, Actor actor) {
        Level level = actor.game.level;
        List<Vector3> openSpace = actor.fov.FindVisibleSpace(level, delegate (Vec2d location) {
            // A tile qualifies if it is an opened door. A tile that is not a door qualifies when
            // it holds neither vegetation nor stairs.
            Door door = null;
            if (level.doorsByTile.TryGetValue(location, out door)) {
                return door.isOpened;
            }
            EffectPile pile = level.EffectsAt(location);
            if (pile != null && pile.ContainsType(EffectType.VEGETATION)) {
                return false;
            }
            return !level.stairsByTile.ContainsKey(location);
        });
        // With no qualifying tile the cast is refused, and a message is logged only for the
        // player.
        if (openSpace.Count == 0) {
            if (isPlayer) {
                EventManager.TriggerEvent("log", new Dictionary<string, object>() { { "message", LocalizationManager.instance.GetLocalizedValue("no_space") } });
            }
            return false;
        }
        if (action != null) {
            ((SoftGrass)action).openSpace = openSpace;
        }
        return true;
    }

    public override string FillInTheBlanks(string description, int index) {
        return String.Format(description, grassPatches[index], healing[index].AsString());
    }
}
