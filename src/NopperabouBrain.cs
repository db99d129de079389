/*
 * Offers a Nopperabou's smile ability only while it stands on a tile holding a corpse. The same
 * test applies in a fight and while wandering, and the fight target plays no part.
 */
using UnityEngine;

public class NopperabouBrain : MonsterBrain
{

    public override IAction GetInFightAction(Actor target)
    {
        //TYPES: Damage
        SmileAnimated smileAction = (SmileAnimated)actionPool.GetAction((int)ActorActionIndex.NOPPERABOU_ACTION_1);
        if (smileAction.CanPerform(actor))
        {
            // Only the monster's own tile is checked, so corpses nearby do not count.
            Pile pile = actor.game.level.ItemsAt(actor.transform.position);
            if (pile != null && pile.Contains(ItemIndex.CORPSE))
            {
                smileAction.Init();
                return smileAction;
            }
        }

        return null;
    }

    public override IAction GetWanderingAction()
    {
        //TYPES: Damage
        SmileAnimated smileAction = (SmileAnimated)actionPool.GetAction((int)ActorActionIndex.NOPPERABOU_ACTION_1);
        if (smileAction.CanPerform(actor))
        {
            Pile pile = actor.game.level.ItemsAt(actor.transform.position);
            if (pile != null && pile.Contains(ItemIndex.CORPSE))
            {
                smileAction.Init();
                return smileAction;
            }
        }

        return null;
    }
}
