/*
 * Connects the summoning ability to single-tile direction targeting with range one. A selection is
 * accepted only when the first trajectory tile holds a pile of bones and no actor. That tile then
 * becomes the Mitosis placement. Confirming faces the actor toward the tile and blocks for the
 * clip length.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(TargetingPart))]

public class MitosisAnimated : AbilityAction, TargetingAction {

    private const string CLIP_NAME = "SummonFamily";

    public GameObject pileOfBones;
    public GameObject kodama;
    public int[] kodamaCount;

    protected override void Awake() {
        base.Awake();
        targetingPart = new TargetingPart(this, animationTrigger);
    }

    public override void Init(params object[] args) {
        action = new Mitosis(kodama, kodamaCount[ability.level], FindActionDuration(CLIP_NAME));
        if (args != null) {
            targetingPart.SetAction(action, (int)args[0]);
        }
        else {
            targetingPart.SetAction(action);
        }
    }

    public Dictionary<string, object> CreateTargetingEvent(List<IAction> actions, GameResult gameResult) {
        Actor a = action.actor;
        Vector3 actorPosition = a.transform.position;
        int x = (int)actorPosition.x;
        int y = (int)actorPosition.y;

        Dictionary<string, object> argss = new Dictionary<string, object>();
        argss.Add("shooter", new Vector2(x, y));
        argss.Add("dir", targetingPart.InDirectionOfAnItem(a, 401));
        argss.Add("range", 1);
        argss.Add("mode", Targeting.DIRECTION_AIM);
        argss.Add("level", a.game.level);
        return argss;
    }

    public bool OnTargetSelected(Dictionary<string, object> args) {
        object trj;
        if (args != null && args.TryGetValue("trajectory", out trj)) {
            targetingPart.trajectory = (Vector2[])trj;
            // The first trajectory tile is treated as the target tile.
            Vector2 trajectoryEnd = targetingPart.trajectory[0];
            Pile spaceTarget = action.actor.game.level.ItemsAt(new Vec2d(trajectoryEnd));
            // Both checks matter. Mitosis only summons when items exist at the placement, and the
            // new actor needs an empty tile.
            if (spaceTarget != null && spaceTarget.Contains(ItemIndex.PILE_OF_BONES)
                && action.actor.game.level.ActorAt(trajectoryEnd) == null) {
                ((Mitosis)action).placement = trajectoryEnd;
                return true;
            }
        }
        return false;
    }

    public void OnTargetConfirmed(List<IAction> actions, GameResult gameResult) {
        // The horizontal offset to the target tile sets which way the actor faces.
        action.actor.OnFacingDirectionChanged(targetingPart.trajectory[0].x - action.actor.transform.position.x);
        gameResult.blockingTime = action.duration;
    }

    public override ActionResult Perform(List<IAction> actions, GameResult gameResult) {
        return targetingPart.Perform(actions, gameResult);
    }

    public override string FillInTheBlanks(string description, int index) {
        // The placeholder receives the per-level summon count.
        return String.Format(description, kodamaCount[index]);
    }
}
