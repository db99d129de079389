/*
 * When triggered, makes one attack from its creator against the stored target using the given
 * damage and to-hit values, and plays its sound only when the attack hits.
 */
using UnityEngine;

public class Tengu : Effect {
    public AudioClip sfx;
    private Actor target;
    private int damage;
    private int toHit;

    public void Init(Actor creator, Actor target, int damage, int toHit, Level level) {
        base.Init(creator, level);
        this.target = target;
        this.damage = damage;
        this.toHit = toHit;
    }

    protected override void EffectSomething() {
        Attack attack = new Attack(damage, toHit);
        if (attack.Perform(null, creator, target).hit) {
            EventManager.TriggerEventOneArg("play sfx", sfx);
        }
    }
}
