/*
 * An action that removes a shapeshift status effect by its index, and a pseudo-animated wrapper
 * that looks up that index from its configured effect prefab and gives the action a fixed 0.1
 * duration.
 */
using UnityEngine;

public class CancelShapeshifting : GarravexAction
{
    private int shapeshiftedEffectIndex;

    public CancelShapeshifting(int shapeshiftedEffectIndex)
    {
        this.shapeshiftedEffectIndex = shapeshiftedEffectIndex;
    }

    public override ActionResult OnPerform()
    {
        actor.GetComponent<ActiveEffects>().RemoveStatusEffect(shapeshiftedEffectIndex);
        return Succeed();
    }
}

public class CancelShapeshiftingAnimated : PseudoAnimatedAction
{
    public GameObject shapeshiftedEffect;

    public override void Init(params object[] args)
    {
        action = new CancelShapeshifting(StatusEffectIndex.GetIndex(shapeshiftedEffect));
        action.duration = 0.1f;
    }
}
