/*
 * Offers only a ranged attack: it fires when the target is at least two tiles away and a shooting
 * line fits within the field-of-view size, and otherwise offers nothing.
 */
using UnityEngine;

public class NekomataDemonBrain : MonsterBrain
{
    public override IAction GetInFightAction(Actor target)
    {
        Vector3 sourcePosition = actor.gameObject.transform.position;
        Vector3 targetPosition = target.gameObject.transform.position;
        float distance = Vector3.Distance(sourcePosition, targetPosition);
        //TYPES: Damage
        BakunyanAnimated banyanAction = (BakunyanAnimated)actionPool.GetAction((int)ActorActionIndex.NEKOMATA_DEMON_ACTION_1);
        // A diagonal neighbour at about 1.41 counts as too close.
        if (distance >= 2.0f && banyanAction.CanPerform(actor)
            && Brezenham.CanMakeShootingLine(actor.transform.position, target.transform.position,
            actor.fov.size, actor.game.level))
        {
            banyanAction.Init(TargetingPart.NOT_NEEDED);
            return banyanAction;
        }

        return null;
    }
}
