/*
 * A one-shot trigger. When the player stands on the cell during EffectSomething, it interrupts any
 * continuous action, invokes the inspector-wired hook and finishes. Other actors never set it off.
 */
using UnityEngine;
using UnityEngine.Events;

public class ScriptHook : Effect {
    public UnityEvent hook;

    public ScriptHook() {
    }

    public override void Init(Actor creator, Level level) {
        base.Init(creator, level);
    }

    protected override void EffectSomething() {
        Actor occupant = level.ActorAt(transform.position);
        if (occupant != null && occupant.brain.IsPlayer()) {
            // The interrupt is sent before the hook runs, so whatever the hook does happens after
            // the player's continuous action has been stopped.
            EventManager.TriggerEventNoArgs("continuous action interrupt");
            hook.Invoke();
            OnFinish();
        }
    }
}
