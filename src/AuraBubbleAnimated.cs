/*
 * Builds an AuraBubble from per-level hp and absorption arrays indexed by ability level, with
 * scaling only at maximum level. Absorption is shown as a percentage in descriptions.
 */
using System;
using UnityEngine;

public class AuraBubbleAnimated : AbilityAction {

    private const string CLIP_NAME = "AuraBubble";

    public int[] hp;
    public float[] absorbtion;

    public override void Init(params object[] args) {
        action = new AuraBubble(hp[ability.level], absorbtion[ability.level], ability.level == Ability.MAX_LEVEL, FindActionDuration(CLIP_NAME));
    }

    public override string FillInTheBlanks(string description, int index) {
        return String.Format(description, hp[index], absorbtion[index] * 100f);
    }
}
