/*
 * Picks a Nekomata's abilities in a fixed priority and returns the first whose conditions hold. In
 * a fight it tries dead playthings, curse, conjured fire and demon form in turn; while wandering
 * only dead playthings is tried. Dead playthings needs a pile of bones anywhere in the field of
 * view.
 */
using UnityEngine;

public class NekomataBrain : MonsterBrain
{

    public override IAction GetInFightAction(Actor target)
    {
        targetActiveEffects = target.GetComponent<ActiveEffects>();
        //TYPES: Damage
        DeadPlaythingsAnimated playthingAction = (DeadPlaythingsAnimated)actionPool.GetAction((int)ActorActionIndex.NEKOMATA_ACTION_3);
        if (playthingAction.CanPerform(actor))
        {
            bool foundPlaything = false;
            // The scan stops at the first pile with bones, since one is enough.
            foreach (Pile pile in actor.ItemsInFov())
            {
                if (pile.Contains(ItemIndex.PILE_OF_BONES))
                {
                    foundPlaything = true;
                    break;
                }
            }
            if (foundPlaything)
            {
                playthingAction.Init();
                return playthingAction;
            }
        }

        //TYPES: Debuff, Damage
        CurseAnimated curseAction = (CurseAnimated)actionPool.GetAction((int)ActorActionIndex.NEKOMATA_ACTION_2);
        // Curse is skipped against targets that are immune to everything or already cursed.
        if (!targetActiveEffects.isImmuneToEverything && curseAction.CanPerform(actor)
            && !targetActiveEffects.UnderEffect(StatusEffectIndex.CURSED))
        {
            curseAction.Init(TargetingPart.NOT_NEEDED);
            return curseAction;
        }

        //TYPES: Damage
        ConjureFireAnimated fireAction = (ConjureFireAnimated)actionPool.GetAction((int)ActorActionIndex.NEKOMATA_ACTION_1);
        // Fire needs the target not already burning and a shooting line within the field-of-view
        // size.
        if (fireAction.CanPerform(actor)
            && !targetActiveEffects.UnderEffect(StatusEffectIndex.ON_FIRE)
            && Brezenham.CanMakeShootingLine(actor.transform.position, target.transform.position,
            actor.fov.size, actor.game.level))
        {
            fireAction.Init(TargetingPart.NOT_NEEDED);
            return fireAction;
        }

        //TYPES: Defense, Debuff
        DemonFormAnimated demonAction = (DemonFormAnimated)actionPool.GetAction((int)ActorActionIndex.NEKOMATA_ACTION_4);
        // Used whenever it can be performed, once the three options above have failed.
        if (demonAction.CanPerform(actor))
        {
            demonAction.Init(TargetingPart.NOT_NEEDED);
            return demonAction;
        }

        return null;
    }

    public override IAction GetWanderingAction()
    {
        DeadPlaythingsAnimated playthingAction = (DeadPlaythingsAnimated)actionPool.GetAction((int)ActorActionIndex.NEKOMATA_ACTION_3);
        if (playthingAction.CanPerform(actor))
        {
            bool foundPlaything = false;
            foreach (Pile pile in actor.ItemsInFov())
            {
                if (pile.Contains(ItemIndex.PILE_OF_BONES))
                {
                    foundPlaything = true;
                    break;
                }
            }
            if (foundPlaything)
            {
                playthingAction.Init();
                return playthingAction;
            }
        }

        return null;
    }
}
