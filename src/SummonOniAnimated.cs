/*
 * Component side of the oni summon. Init builds a SummonOni action from the per-level arrays.
 * OnCanPerform refuses the ability when no visible tile is free of actors, logging a message only
 * for the player. Otherwise it hands the free tiles to the action as its openSpace.
 */
using System.Collections.Generic;
using UnityEngine;

public class SummonOniAnimated : AbilityAction
{
    private const string CLIP_NAME = "SummonOni";

    public GameObject oniPrefab;
    public int[] oniLevel;
    public int[] oniCount;

    public SummonOniAnimated()
    {
    }

    public override void Init(params object[] args)
    {
        action = new SummonOni(oniPrefab, oniLevel[ability.level], oniCount[ability.level], ability.level == Ability.MAX_LEVEL, FindActionDuration(CLIP_NAME));
    }

    protected override bool OnCanPerform(bool isPlayer, Actor actor)
    {
        Level level = actor.game.level;
        // Open space is every visible tile with no actor on it.
        List<Vector3> openSpace = actor.fov.FindVisibleSpace(level, delegate(Vec2d location) { return level.ActorAt(location) == null; });

        if (openSpace.Count == 0)
        {
            if (isPlayer)
            {
                EventManager.TriggerEvent("log", new Dictionary<string, object>
                {
                    {"message", LocalizationManager.instance.GetLocalizedValue("no_space")}
                });
            }

            return false;
        }

        // Before Init has run there is no action yet, so the tiles are only checked and not
        // stored.
        if (action != null)
        {
            ((SummonOni)action).openSpace = openSpace;
        }

        return true;
    }

    public override string FillInTheBlanks(string description, int index)
    {
        return string.Format(description, oniCount[index]);
    }
}
