/*
 * An acid pool that, when triggered, damages the actor on its tile with a roll of its Dice unless
 * the actor is immune to acid. It logs the hit when the player can see the actor, then finishes.
 * The dice default to Dice(1, 3) or come from the three-argument Init, and they are saved and
 * restored with the effect.
 */
using System.Collections.Generic;

public class SlimyPool : Effect {
    private Dice damage;

    public override void Init(Actor creator, Level level) {
        base.Init(creator, level);
        damage = new Dice(1, 3);
    }

    public void Init(Actor creator, Dice damage, Level level) {
        base.Init(creator, level);
        this.damage = damage;
    }

    protected override void EffectSomething() {
        Actor actor = level.ActorAt(transform.position);
        if (actor != null && !actor.status.isImmuneToAcid) {
            // The local variable hides the field, so the same rolled value is both dealt and shown
            // in the log.
            int damage = this.damage.Roll();
            actor.TakeDamage(null, creator, damage, Attack.DamageType.Other);
            if (actor.visibility.playerVisible) {
                SendMessage("InvokeStaticFeedback");
                EventManager.TriggerEvent("log", new Dictionary<string, object>() {
                    { "message", LocalizationManager.instance.GetLocalizedValue("acidic_slime_effect") },
                    { "_subject", actor.GetName() },
                    { "case_subject", 4 },
                    { "_acidicDamage", damage.ToString() },
                    { "_unitOfDamage", RussianHorror.GetPlural(
                        damage, LocalizationManager.instance.GetLocalizedValue("points_label")) },
                    { "isPlayer", actor.brain.IsPlayer() }
                });
            }
            // The pool finishes only when it has hit an actor; an empty tile leaves it in place.
            OnFinish();
        }
    }

    public override void SaveToDictionary(Dictionary<string, object> dict) {
        dict.Add("damage", damage);
    }

    public override void RestoreFromDictionary(Dictionary<string, object> dict) {
        damage = (Dice) dict["damage"];
    }

    public Dice GetDamage() {
        return damage;
    }
}
