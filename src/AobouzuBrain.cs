/*
 * Chooses this monster's actions in fight and while wandering by testing pooled actions in a fixed
 * order and returning the first that applies. Each chosen action is initialised before it is
 * returned, and null comes back when nothing fits.
 */
using UnityEngine;

public class AobouzuBrain : MonsterBrain {
    public override IAction GetInFightAction(Actor target) {
        var distance = Vector3.Distance(actor.transform.position, target.transform.position);
        var invisibilityAction = (FadeAnimated)actionPool.GetAction(1);
        // Going invisible is tried first, and only when the target is more than 1 unit away and
        // the actor isn't already invisible.
        if (distance > 1f && invisibilityAction.CanPerform(actor) && !activeEffects.UnderEffect(StatusEffectIndex.INVISIBLE)) {
            invisibilityAction.Init(null);
            return invisibilityAction;
        }

        // Cached in the inherited field so the later checks can read the target's effects.
        targetActiveEffects = target.GetComponent<ActiveEffects>();

        var screamAction = (ScreamAnimated)actionPool.GetAction(2);
        if (screamAction.CanPerform(actor) && !targetActiveEffects.isImmuneToEverything && !targetActiveEffects.UnderEffect(StatusEffectIndex.TERRIFIED)) {
            screamAction.Init(null);
            return screamAction;
        }

        var evolveAction = (EvolutionAnimated)actionPool.GetAction(4);
        // Evolves only within 2 units and only when the damage entry for the ability's current
        // level beats the actor's present damage.
        if (distance < 2f && evolveAction.CanPerform(actor) && evolveAction.damage[evolveAction.ability.level].IsBetterThan(actor.stats.damage)) {
            evolveAction.Init(new object[] {TargetingPart.NOT_NEEDED});
            return evolveAction;
        }

        return null;
    }

    public override IAction GetWanderingAction() {
        // Each call has a 5% chance to try the pooled action, so while wandering it fires on about
        // one call in twenty.
        if (UnityEngine.Random.value < 0.05f) {
            EmesisAnimated emesisAction = (EmesisAnimated)actionPool.GetAction(3);
            if (emesisAction.CanPerform(actor)) {
                emesisAction.Init(null);
                return emesisAction;
            }
        }
        return null;
    }
}
