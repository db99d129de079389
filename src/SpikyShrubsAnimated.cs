/*
 * Sets up the shrub ability and its cast check. OnCanPerform collects visible tiles that are
 * opened doors, or that are not doors and hold neither vegetation nor stairs. When none exist it
 * refuses the cast, with a log message for the player only. Otherwise it stores the tiles on the
 * SpikyShrubs action.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SpikyShrubsAnimated : AbilityAction {

    private const string CLIP_NAME = "SummonHedges";

    public Sprite[] shrubSkins;
    public Dice[] damage;
    public int[] shrubPatches;

    public override void Init(params object[] args) {
        action = new SpikyShrubs(shrubSkins, damage[ability.level], shrubPatches[ability.level], ability.level == Ability.MAX_LEVEL, FindActionDuration(CLIP_NAME));
    }

    protected override bool OnCanPerform(bool isPlayer, Actor actor) {
        Level level = actor.game.level;
        List<Vector3> openSpace = actor.fov.FindVisibleSpace(level, delegate (Vec2d location) {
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
        if (openSpace.Count == 0) {
            if (isPlayer) {
                EventManager.TriggerEvent("log", new Dictionary<string, object>() { { "message", LocalizationManager.instance.GetLocalizedValue("no_space") } });
            }
            return false;
        }
        // Tiles are stored only once Init has created the action. A null action still lets the
        // check pass.
        if (action != null) {
            ((SpikyShrubs)action).openSpace = openSpace;
        }
        return true;
    }

    public override string FillInTheBlanks(string description, int index) {
        // Fills the placeholders with the patch count and the damage dice text.
        return String.Format(description, shrubPatches[index], damage[index].AsString());
    }
}
