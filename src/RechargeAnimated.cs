/*
 * Builds a Recharge from the per-level SP amount, with scaling only at maximum ability level.
 * Descriptions are filled with that amount.
 */
using System;
using UnityEngine;

public class RechargeAnimated : AbilityAction {

    private const string CLIP_NAME = "AuraCharge";

    public int[] sp;

    public override void Init(params object[] args) {
        action = new Recharge(sp[ability.level], ability.level == Ability.MAX_LEVEL, FindActionDuration(CLIP_NAME));
    }

    public override string FillInTheBlanks(string description, int index) {
        return String.Format(description, sp[index]);
    }
}
