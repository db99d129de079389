/*
 * Gives the acting character a bubble status effect. The effect is set up with a hit-point pool
 * and an absorption fraction. When scaling is on, the pool is first raised by the character's
 * ability scaling number.
 */
using UnityEngine;

public class AuraBubble : GarravexAction {

    private int hp;
    private float absorbtion;
    private bool scales;

    public AuraBubble(int hp, float absorbtion, bool scales, float duration) {
        this.hp = hp;
        this.absorbtion = absorbtion;
        this.scales = scales;
        this.duration = duration;
    }

    public override ActionResult OnPerform() {
        if (scales) {
            hp += actor.characterProgression.AbilityScalingNumber();
        }

        BubbledUpEffect bubble = (BubbledUpEffect)StatusEffectIndex.MakeStatusEffect(StatusEffectIndex.BUBBLED);
        bubble.Init(hp, absorbtion);
        actor.GetComponent<ActiveEffects>().AddStatusEffect(bubble);

        return Succeed();
    }
}
