/*
 * Picks a Kodama's special action each turn from its action pool, trying options in a fixed order
 * and returning the first that qualifies, or null when none do. In a fight it may sow soft grass
 * under itself or spiky shrubs on a nearby target. While wandering it first tries mitosis toward
 * an adjacent pile of bones, then rolls the grass and shrub spawn chances.
 */
using UnityEngine;

public class KodamaBrain : MonsterBrain
{
    /// <summary>
    /// Probability per wandering call, compared with Random.value; a value of 0 turns grass
    /// spawning off.
    /// </summary>
    public float spawnGrassChance;
    public float spawnShrubsChance;
    TargetingPart targetingPart;

    protected override void Awake()
    {
        base.Awake();

        targetingPart = new TargetingPart(null, null);
    }

    public override IAction GetInFightAction(Actor target)
    {
        Vector3 sourcePosition = actor.transform.position;
        Vector3 targetPosition = target.transform.position;
        float distance = Vector3.Distance(sourcePosition, targetPosition);
        Level level = actor.game.level;

        EffectPile effectPile = level.EffectsAt(targetPosition);
        EffectPile sourcePile = level.EffectsAt(sourcePosition);

        SoftGrassAnimated grassAction = (SoftGrassAnimated)actionPool.GetAction((int)ActorActionIndex.KODAMA_ACTION_1);
        // The 2.0 limit is exclusive, so a diagonal neighbour at about 1.41 qualifies and a target
        // two tiles straight away does not. Grass is skipped while the Kodama's own tile already
        // has it or any grass is in sight.
        if (distance < 2.0f && grassAction.CanPerform(actor)
            && (sourcePile == null || !sourcePile.Contains(EffectIndex.KODAMA_GRASS))
            && !actor.CanSeeEffect(EffectIndex.KODAMA_GRASS))
        {
            grassAction.Init();
            return grassAction;
        }

        SpikyShrubsAnimated shrubAction = (SpikyShrubsAnimated)actionPool.GetAction((int)ActorActionIndex.KODAMA_ACTION_2);
        // Shrubs go on the target's tile, so that tile's pile is checked, and they are never used
        // against a target of the same yokai kind.
        if (distance < 2.0f && actor.yokaiIndex != target.yokaiIndex && shrubAction.CanPerform(actor)
            && (effectPile == null || !effectPile.Contains(EffectIndex.KODAMA_SHRUB))
            && !actor.CanSeeEffect(EffectIndex.KODAMA_SHRUB))
        {
            shrubAction.Init();
            return shrubAction;
        }

        return null;
    }

    public override IAction GetWanderingAction()
    {
        MitosisAnimated mitosisAction = (MitosisAnimated)actionPool.GetAction((int)ActorActionIndex.KODAMA_ACTION_4);
        if (mitosisAction.CanPerform(actor))
        {
            if (targetingPart != null)
            {
                Vector3 d = targetingPart.InDirectionOfAnItem(actor, ItemIndex.PILE_OF_BONES);
                // A zero direction ends the call with null, so the grass and shrub rolls below are
                // not reached this turn.
                if (d == Vector3.zero)
                {
                    return null;
                }

                Vector3 p = actor.transform.position + d;
                Pile pile = actor.game.level.ItemsAt(p);
                // Mitosis needs the tile in that direction to still hold bones and to have no
                // actor on it.
                if (pile != null && pile.Contains(ItemIndex.PILE_OF_BONES) && actor.game.level.ActorAt(p) == null)
                {
                    mitosisAction.Init(TargetingPart.NOT_NEEDED);
                    return mitosisAction;
                }
            }
        }

        SoftGrassAnimated grassAction = (SoftGrassAnimated)actionPool.GetAction((int)ActorActionIndex.KODAMA_ACTION_1);
        if (Random.value < spawnGrassChance && grassAction.CanPerform(actor))
        {
            grassAction.Init(TargetingPart.NOT_NEEDED);
            return grassAction;
        }

        SpikyShrubsAnimated shrubAction = (SpikyShrubsAnimated)actionPool.GetAction((int)ActorActionIndex.KODAMA_ACTION_2);
        // Rolled only after the grass roll failed, so with both chances at 0.5 and both actions
        // available, shrubs come up on about a quarter of calls.
        if (Random.value < spawnShrubsChance && shrubAction.CanPerform(actor))
        {
            shrubAction.Init(TargetingPart.NOT_NEEDED);
            return shrubAction;
        }

        return null;
    }
}
