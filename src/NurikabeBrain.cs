/*
 * Chooses a Nurikabe's wall-themed actions. In a fight it guards when adjacent and below half
 * health, crushes an adjacent target, or presses a target that has a wall beside it. While
 * wandering it may slip into a neighbouring wall, and while under the passwall effect it rests,
 * both while wandering and while searching.
 */
using UnityEngine;

public class NurikabeBrain : MonsterBrain
{

    public override IAction GetInFightAction(Actor target)
    {
        float distance = Vector3.Distance(actor.transform.position, target.transform.position);

        //TYPES: Defense
        GuardAnimated guardAction = (GuardAnimated)actionPool.GetAction((int)ActorActionIndex.NURIKABE_ACTION_1);
        // Distance exactly 1 means a straight neighbour. Guard also needs HP below half of maximum
        // and no protection already active.
        if (distance == 1 && guardAction.CanPerform(actor)
            && actor.stats.hp.currentValue < actor.stats.hp.maximumValue / 2
            && !activeEffects.UnderEffect(StatusEffectIndex.PROTECTED))
        {
            guardAction.Init(TargetingPart.NOT_NEEDED);
            return guardAction;
        }

        //TYPES: Damage
        CrushAnimated crushAction = (CrushAnimated)actionPool.GetAction((int)ActorActionIndex.NURIKABE_ACTION_2);
        if (distance == 1 && crushAction.CanPerform(actor))
        {
            crushAction.Init(TargetingPart.NOT_NEEDED);
            return crushAction;
        }

        //TYPES: Defense
        WallpressAnimated wallpressAction = (WallpressAnimated)actionPool.GetAction((int)ActorActionIndex.NURIKABE_ACTION_4);
        if (wallpressAction.CanPerform(actor))
        {
            Vec2d pos = new Vec2d(target.transform.position);
            // Any wall among the target's neighbouring tiles allows wallpress.
            foreach (Vec2d dir in SquareGrid.DIRS)
            {
                if (actor.game.level.mapLayer[pos.y + dir.y, pos.x + dir.x].wall)
                {
                    wallpressAction.Init();
                    return wallpressAction;
                }
            }
        }

        return null;
    }

    public override IAction GetWanderingAction()
    {
        if (activeEffects.UnderEffect(StatusEffectIndex.PASSWALL))
        {
            // While inside walls the Nurikabe rests instead of acting.
            return RestAction.defaultRest;
        }

        // About one call in four tries passwall, and only when the Nurikabe stands next to a wall.
        if (Random.value < 0.25f)
        {
            PasswallAnimated passwallAction = (PasswallAnimated)actionPool.GetAction((int)ActorActionIndex.NURIKABE_ACTION_3);
            if (passwallAction.CanPerform(actor))
            {
                Vec2d pos = new Vec2d(actor.transform.position);
                foreach (Vec2d dir in SquareGrid.DIRS)
                {
                    if (actor.game.level.mapLayer[pos.y + dir.y, pos.x + dir.x].wall)
                    {
                        passwallAction.Init(TargetingPart.NOT_NEEDED);
                        return passwallAction;
                    }
                }
            }
        }

        return null;
    }

    public override IAction GetInSearchAction()
    {
        if (activeEffects.UnderEffect(StatusEffectIndex.PASSWALL))
        {
            return RestAction.defaultRest;
        }

        return null;
    }
}
