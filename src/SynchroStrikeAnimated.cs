/*
 * Sets up the tengu ability. It checks that some hostile in view has an adjacent tile the actor
 * could occupy that is empty or holds the actor itself. The test matches SynchroStrike's neighbour
 * scan but stops at the first free tile.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SynchroStrikeAnimated : AbilityAction {

    private const string CLIP_NAME = "DeadlyCircle";

    public GameObject[] tengu;
    public int[] tenguCount;

    private List<Actor> visibleHostiles;

    public override void Init(params object[] args) {
        action = new SynchroStrike(tengu, tenguCount[ability.level], visibleHostiles, FindActionDuration(CLIP_NAME));
    }

    protected override bool OnCanPerform(bool isPlayer, Actor actor) {
        Level level = actor.game.level;

        // The list is created once and kept on the component, so later checks reuse it.
        if (visibleHostiles == null) {
            visibleHostiles = new List<Actor>();
        }
        actor.VisibleHostiles(visibleHostiles);

        bool freeTargetFound = false;

        foreach (Actor hostile in visibleHostiles) {
            foreach (Vec2d dir in SquareGrid.DIRS) {
                Vector3 target = new Vector3(dir.x, dir.y, 0) + hostile.transform.position;
                if (actor.CanOccupy(target)) {
                    Actor occupant = level.ActorAt(target);
                    if (occupant == null || occupant == actor) {
                        freeTargetFound = true;
                        break;
                    }
                }
            }
            if (freeTargetFound) {
                break;
            }
        }

        // With no free tile the cast is refused, and a message is logged only for the player.
        if (!freeTargetFound) {
            if (isPlayer) {
                EventManager.TriggerEvent("log", new Dictionary<string, object>() { { "message", LocalizationManager.instance.GetLocalizedValue("no_valid_targets") } });
            }
            return false;
        }
        return freeTargetFound;
    }

    public override string FillInTheBlanks(string description, int index) {
        return String.Format(description, tenguCount[index]);
    }
}
