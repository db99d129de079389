/*
 * Picks this monster's fight and search actions around a rest state marked by the HIRUNE effect
 * and a sleeping target. It reads the SP cost of three abilities, ends or continues resting
 * depending on HP, and then prefers, in order: putting the target to sleep, giving it nightmares,
 * eating its dreams when hurt, and a boost that falls back to resting.
 */
using UnityEngine;

public class BakuBrain : MonsterBrain {
    public override IAction GetInFightAction(Actor target) {
        var mySP = actor.stats.sp.currentValue;
        var distance = Vector3.Distance(actor.transform.position, target.transform.position);

        var abilities = actionPool.GetAbilities();
        var sopAbility = abilities[0];
        // A level below 0 leaves the cost at 0, and each later use is guarded by its own level >=
        // 0 test.
        var sopCost = 0;
        if (sopAbility.level >= 0) sopCost = sopAbility.cost[sopAbility.level];
        var starAbility = abilities[2];
        var starCost = 0;
        if (starAbility.level >= 0) starCost = starAbility.cost[starAbility.level];
        var vegAbility = abilities[3];
        var vegCost = 0;
        if (vegAbility.level >= 0) vegCost = vegAbility.cost[vegAbility.level];

        var healing = activeEffects.UnderEffect(StatusEffectIndex.HIRUNE);
        targetActiveEffects = target.GetComponent<ActiveEffects>();
        var targetAsleep = targetActiveEffects.UnderEffect(StatusEffectIndex.SLEEP);
        var targetHasNightmare = false;
        // Only read when the target is asleep; otherwise it stays false.
        if (targetAsleep) targetHasNightmare = targetActiveEffects.UnderEffect(StatusEffectIndex.NIGHTMARES);

        if (healing) {
            // At full HP the rest ends and play continues to the checks below; below full HP the
            // monster keeps resting.
            if (actor.stats.hp.currentValue == actor.stats.hp.maximumValue) {
                activeEffects.RemoveStatusEffect(StatusEffectIndex.HIRUNE);
                activeEffects.UpdateEffects();
            } else {
                return RestAction.defaultRest;
            }
        }

        // Hurt means HP at or below half its maximum, for example 10 or less when the maximum is
        // 20.
        var hurt = actor.stats.hp.currentValue <= (actor.stats.hp.maximumValue / 2);

        if (!targetActiveEffects.isImmuneToEverything && sopAbility.level >= 0 && sopCost <= mySP && distance < 2f && !targetAsleep) {
            // Sleep is cast only if enough SP is left for a follow-up: with a sleep cost of 3 and
            // a nightmare cost of 4, at least 7 SP is needed, or sleep plus the other paired
            // ability when hurt.
            if ((vegAbility.level >= 0 && sopCost + vegCost <= mySP) || (starAbility.level >= 0 && sopCost + starCost <= mySP && hurt)) {
                SoporificBreathAnimated sopAction = (SoporificBreathAnimated)actionPool.GetAction(1);
                sopAction.Init(new object[] { TargetingPart.NOT_NEEDED });
                return sopAction;
            }
        }
        // A sleeping target without nightmares gets them first, before the options for a sleeping
        // target below.
        if (targetAsleep && !targetHasNightmare && vegAbility.level >= 0 && vegCost <= mySP) {
            AnimatedAction nightmareAction = actionPool.GetAction(4);
            nightmareAction.Init(null);
            return nightmareAction;
        } 
        if (targetAsleep) {
            if (hurt && starAbility.level >= 0 && starAbility.cost[starAbility.level] <= mySP && !healing) {
                AnimatedAction eatDreamsAction = actionPool.GetAction(3);
                eatDreamsAction.Init(null);
                return eatDreamsAction;
            } else if (targetHasNightmare) {
                DreamFuelAnimated boostAction = (DreamFuelAnimated)actionPool.GetAction(2);
                if (boostAction.CanPerform(actor)) {
                    boostAction.Init(null);
                    return boostAction;
                } else {
                    return RestAction.defaultRest;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Outside a fight, handles only the rest state: at full HP it ends HIRUNE and returns null;
    /// otherwise it keeps resting.
    /// </summary>
    public override IAction GetInSearchAction() {
        if (activeEffects.UnderEffect(StatusEffectIndex.HIRUNE)) {
            if (actor.stats.hp.currentValue == actor.stats.hp.maximumValue) {
                activeEffects.RemoveStatusEffect(StatusEffectIndex.HIRUNE);
                activeEffects.UpdateEffects();
                return null;
            } else {
                return RestAction.defaultRest;
            }
        } else {
            return null;
        }
    }
}
