/*
 * Restores skill points to the acting character by a fixed amount. When scaling is on, the amount
 * is raised by the character's ability scaling number.
 */
using UnityEngine;

public class Recharge : GarravexAction {

    private int sp;
    private bool scales;

    public Recharge(int sp, bool scales, float duration) {
        this.sp = sp;
        this.scales = scales;
        this.duration = duration;
    }

    public override ActionResult OnPerform() {
        if (scales) {
            sp += actor.characterProgression.AbilityScalingNumber();
        }

        actor.stats.sp.Change(sp);

        return Succeed();
    }
}
