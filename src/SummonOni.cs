/*
 * Summons oni around the caster. First every actor whose Summoned status names this caster's
 * actorIndex is removed from the level and destroyed. Then up to oniCount oni are placed on
 * distinct random tiles from openSpace, which must be set before OnPerform runs. Each is leveled,
 * put on the caster's team and given a Summoned status pointing back to the caster.
 */
using System.Collections.Generic;
using UnityEngine;

public class SummonOni : GarravexAction
{
    public List<Vector3> openSpace;

    private GameObject oniPrefab;
    private int oniLevel;
    private int oniCount;
    private bool scales;

    public SummonOni(GameObject oniPrefab, int oniLevel, int oniCount, bool scales, float duration)
    {
        this.oniPrefab = oniPrefab;
        this.oniLevel = oniLevel;
        this.oniCount = oniCount;
        this.scales = scales;
        this.duration = duration;
    }

    public override ActionResult OnPerform()
    {
        Level level = actor.game.level;
        int actorIndex = actor.actorIndex;

        if (scales)
        {
            // At max level the caster's scaling number is added to the oni level.
            oniLevel += actor.characterProgression.AbilityScalingNumber();
        }

        List<Actor> oldSummons = new List<Actor>();
        foreach (Actor otherActor in level.GetActors())
        {
            if (otherActor.status.isSummoned)
            {
                ActiveEffects otherEffects = otherActor.GetComponent<ActiveEffects>();
                // The cast requires every actor flagged isSummoned to carry a SUMMONED status
                // effect.
                Summoned summoned = (Summoned)otherEffects.GetStatusEffect(StatusEffectIndex.SUMMONED);

                // Only this caster's previous summons are dismissed. Summons belonging to other
                // actors stay.
                if (summoned.summonerIndex == actorIndex)
                {
                    oldSummons.Add(otherActor);
                }
            }
        }

        foreach (Actor summon in oldSummons)
        {
            level.RemoveActor(summon);
            summon.status.isDead = true;
            Destroy(summon.gameObject);
        }

        List<Vector3> positions = new List<Vector3>();
        // The count is capped by the number of open tiles. For example, oniCount 3 with 2 tiles
        // gives 2 oni, which lets the retry loop below find an unused tile as long as openSpace
        // entries are distinct.
        for (int i = 0, iMax = Mathf.Min(oniCount, openSpace.Count); i < iMax; i++)
        {
            Vector3 pos = openSpace[Random.Range(0, openSpace.Count)];
            // Rejection sampling: draws again until the tile is not already taken in this cast.
            while (positions.Contains(pos))
            {
                pos = openSpace[Random.Range(0, openSpace.Count)];
            }
            positions.Add(pos);

            Actor oni = YokaiIndex.MakeYokai(oniPrefab, pos);
            oni.characterProgression.SetLevel(oniLevel);
            oni.brain.SetTeam(actor.Team);

            oni.InitOnLevel(game, level, pos);

            Summoned summonedStatus = (Summoned)StatusEffectIndex.MakeStatusEffect(StatusEffectIndex.SUMMONED);
            // Records the caster and its actorIndex, which the scan above uses to dismiss these
            // oni on the next cast.
            summonedStatus.Init(actor, actorIndex, 0);
            oni.GetComponent<ActiveEffects>().AddStatusEffect(summonedStatus);
        }

        return Succeed();
    }
}
