/*
 * Applies a Freezing status effect to the actor standing on one chosen tile. Damage, slowdown and
 * turn count are fixed at construction, and `placement` must be set before OnPerform runs.
 */
using UnityEngine;

public class FreezingHug : GarravexAction {
    public Vector2 placement;

    int damage;
    int slowdown;
    int count;
    bool scales;

    public FreezingHug(int damage, int slowdown, int count, bool scales, float duration) {
        this.damage = damage;
        this.slowdown = slowdown;
        this.count = count;
        this.scales = scales;
        this.duration = duration;
    }

    public override ActionResult OnPerform() {
        // At max level, the scaling value from the actor's progression is added to the `count`
        // field itself, so the freeze lasts the grown number of turns.
        if (scales) {
            int plus = actor.characterProgression.AbilityScalingNumber ();
            count += plus;
        }

        Level lvl = actor.game.level;
        Actor enemy = lvl.ActorAt(placement);

        // An empty tile gets no effect, but the action still succeeds.
        if (enemy != null) {
            Freezing freezing = (Freezing) StatusEffectIndex.MakeStatusEffect (StatusEffectIndex.FREEZING);
            freezing.Init (actor, damage, slowdown, count);
            enemy.GetComponent<ActiveEffects> ().AddStatusEffect (freezing);
        }

        return Succeed ();
    }
}
