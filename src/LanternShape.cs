/*
 * Puts a lanternized Objectified effect on the actor, set up with the hp restore time and calories
 * per turn passed in.
 */
using UnityEngine;

public class LanternShape : GarravexAction
{
    private int hpRestoreTime;
    private int caloriesPerTurn;
    

    public LanternShape(int hpRestoreTime, int caloriesPerTurn, float duration)
    {
        this.hpRestoreTime = hpRestoreTime;
        this.caloriesPerTurn = caloriesPerTurn;

        this.duration = duration;
    }

    public override ActionResult OnPerform()
    {
        Objectified objectified = (Objectified)StatusEffectIndex.MakeStatusEffect(StatusEffectIndex.LATERNIZED);
        objectified.Init(hpRestoreTime, caloriesPerTurn);
        actor.GetComponent<ActiveEffects>().AddStatusEffect(objectified);

        return Succeed();
    }
}
