/*
 * Picks an Oni's attack by range in a fixed priority: shake within three tiles, impale along a
 * clear move line from two tiles out, breath fire up to three tiles away, and a strike on a
 * straight neighbour.
 */
using UnityEngine;

public class OniBrain : MonsterBrain
{
    public override IAction GetInFightAction(Actor target)
    {
        float distance = Vector3.Distance(actor.transform.position, target.transform.position);

        ShakeAnimated shakeAction = (ShakeAnimated)actionPool.GetAction((int)ActorActionIndex.ONI_ACTION_3);
        // Distance below 3 includes the offset (2,2) at about 2.83.
        if (distance < 3 && shakeAction.CanPerform(actor))
        {
            shakeAction.Init();
            return shakeAction;
        }

        ImpaleAnimated impaleAction = (ImpaleAnimated)actionPool.GetAction((int)ActorActionIndex.ONI_ACTION_2);
        // Impale's reach comes from its range table at the current ability level.
        if (impaleAction.CanPerform(actor) && distance >= 2.0f
            && impaleAction.IsValidTarget(actor, target)
            && Brezenham.CanMakeMoveLine(actor.transform.position, target.transform.position,
            impaleAction.range[impaleAction.ability.level], actor.game.level))
        {
            impaleAction.Init(TargetingPart.NOT_NEEDED);
            return impaleAction;
        }

        BreathFireAnimated breathFireAction = (BreathFireAnimated)actionPool.GetAction((int)ActorActionIndex.ONI_ACTION_1);
        if (distance <= 3 && breathFireAction.CanPerform(actor))
        {
            Vector3 p = target.transform.position - actor.transform.position;
            // Fire is refused on an exact diagonal beyond adjacency: offset (2,2) at 2.83 fails,
            // while (3,0) at 3 or a diagonal neighbour at 1.41 passes.
            if (distance < 2 || Mathf.Abs(p.x) != Mathf.Abs(p.y))
            {
                breathFireAction.Init(TargetingPart.NOT_NEEDED);
                return breathFireAction;
            }
        }

        OniStrikeAnimated strikeAction = (OniStrikeAnimated)actionPool.GetAction((int)ActorActionIndex.ONI_ACTION_4);
        if (distance == 1 && strikeAction.CanPerform(actor))
        {
            strikeAction.Init(TargetingPart.NOT_NEEDED);
            return strikeAction;
        }

        return null;
    }
}
