/*
 * Builds KiEcho from the per-level tables and allows the ability only when free space exists
 * around the actor, passing the cells found to the action.
 */
using System.Collections.Generic;
using UnityEngine;

public class KiEchoAnimated : AbilityAction
{
    private const string CLIP_NAME = "KannushiKiWave";

    public GameObject echoPrefab;
    public int[] echoCount;
    public Dice[] echoDamage;
    public int[] echoLifetime;

    public override void Init(params object[] args)
    {
        // The scaling flag is true only at Ability.MAX_LEVEL.
        action = new KiEcho(echoPrefab, echoDamage[ability.level], 
            echoCount[ability.level], echoLifetime[ability.level], ability.level == Ability.MAX_LEVEL, FindActionDuration(CLIP_NAME));
    }

    protected override bool OnCanPerform(bool isPlayer, Actor actor)
    {
        Level level = actor.game.level;
        // With no free cell, the player gets a log message and the ability is refused; otherwise
        // the cells become the action's openSpace.
        List<Vec2d> space = PathFinder.FindUnoccupiedSpace(level, actor, new Vec2d (actor.transform.position));
        if (space.Count == 0) {
            if (isPlayer) {
                EventManager.TriggerEvent ("log", new Dictionary<string, object> {
                    { "message", LocalizationManager.instance.GetLocalizedValue("no_space") }
                });
            }
            return false;
        }
        if (action != null) {
            ((KiEcho)action).openSpace = space;
        }
        return true;
    }

    public override string FillInTheBlanks(string description, int index)
    {
        // Placeholders: {0} echo count, {1} lifetime, {2} damage dice text.
        return string.Format(description, echoCount[index], echoLifetime[index], echoDamage[index].AsString());
    }
}
