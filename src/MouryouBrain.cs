/*
 * Chooses a Mouryou's actions. While hurt it eats the first HP-restoring food lying on its own
 * tile, both in a fight and while wandering. Otherwise, in a fight, it prefers a bleeding slash on
 * an adjacent target that is not yet bleeding, sprints toward a farther target, and drains life
 * from an adjacent one.
 */
using UnityEngine;

public class MouryouBrain : MonsterBrain
{
    MouryouCorpseEating mouryouCorpseEating;

    protected override void Awake()
    {
        base.Awake();
        mouryouCorpseEating = GetComponent<MouryouCorpseEating>();
    }

    public override IAction GetInFightAction(Actor target)
    {
        // Food is only sought below full HP, and the first matching item in the pile is eaten.
        if (actor.stats.hp.currentValue < actor.stats.hp.maximumValue)
        {
            Pile pile = actor.game.level.ItemsAt(actor.transform.position);
            if (pile != null)
            {
                foreach (Item item in pile.GetItems())
                {
                    if (mouryouCorpseEating.hpRestoringFoodIds.Contains(item.itemIndex))
                    {
                        return new ConsumeAction(item.GetComponent<Edible>());
                    }
                }
            }
        }

        float distance = Vector3.Distance(actor.transform.position, target.transform.position);
        targetActiveEffects = target.GetComponent<ActiveEffects>();

        SlashAnimated bleedAction = (SlashAnimated)actionPool.GetAction((int)ActorActionIndex.MOURYOU_ACTION_1);
        // Distance is exactly 1 only for straight neighbours, so a diagonal one at about 1.41
        // skips both slash and lifesteal.
        if (bleedAction.CanPerform(actor) && distance == 1
            && !targetActiveEffects.UnderEffect(StatusEffectIndex.BLEEDING))
        {
            bleedAction.Init(TargetingPart.NOT_NEEDED);
            return bleedAction;
        }

        SprintAnimated sprintAction = (SprintAnimated)actionPool.GetAction((int)ActorActionIndex.MOURYOU_ACTION_2);
        // Sprint is not recast while the Mouryou is already sprinting.
        if (distance > 1 && sprintAction.CanPerform(actor)
            && !activeEffects.UnderEffect(StatusEffectIndex.SPRINTING))
        {
            sprintAction.Init();
            return sprintAction;
        }

        LifestealAnimated lifeStealAction = (LifestealAnimated)actionPool.GetAction((int)ActorActionIndex.MOURYOU_ACTION_4);
        // Reached once the target already bleeds or the slash cannot be performed.
        if (distance == 1 && lifeStealAction.CanPerform(actor))
        {
            lifeStealAction.Init(TargetingPart.NOT_NEEDED);
            return lifeStealAction;
        }

        return null;
    }

    public override IAction GetWanderingAction()
    {
        if (actor.stats.hp.currentValue < actor.stats.hp.maximumValue)
        {
            Pile pile = actor.game.level.ItemsAt(actor.transform.position);
            if (pile != null)
            {
                foreach (Item item in pile.GetItems())
                {
                    if (mouryouCorpseEating.hpRestoringFoodIds.Contains(item.itemIndex))
                    {
                        return new ConsumeAction(item.GetComponent<Edible>());
                    }
                }
            }
        }

        return null;
    }
}
