/*
 * A web that catches the actor on its tile when that actor can move and is not immune. It applies
 * the immobilized status with stuckFor, then finishes, playing its sound only when the player can
 * see the actor. stuckFor is rolled with Dice(1, 3) by the default Init, given directly by the
 * creatorless overload, and saved with the effect.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpiderWeb : Effect {
    public GameObject immobilizedEffect;
    public int stuckFor;
    public AudioClip sfx;

    public override void Init(Actor creator, Level level) {
        base.Init(creator, level);
        stuckFor = new Dice(1, 3).Roll();
    }

    public void Init(int stuckFor, Level level) {
        base.Init(null, level);
        this.stuckFor = stuckFor;
    }

    protected override void EffectSomething() {
        Actor actor = level.ActorAt(transform.position);
        // An actor that cannot move is skipped, and the web stays for a later visitor.
        if (actor != null && !actor.status.isImmuneToSpiderWeb && actor.status.canMove) {
            if (actor.visibility.playerVisible) {
                EventManager.TriggerEventOneArg("play sfx", sfx);
            }
            Immobilized effect = (Immobilized) StatusEffectIndex.MakeStatusEffect(immobilizedEffect);
            effect.Init(true, stuckFor);
            actor.GetComponent<ActiveEffects>().AddStatusEffect(effect);
            OnFinish();
        }
    }

    public override void SaveToDictionary(Dictionary<string, object> dict) {
        dict.Add("stuckFor", stuckFor);
    }

    public override void RestoreFromDictionary(Dictionary<string, object> dict) {
        stuckFor = (int) dict["stuckFor"];
    }
}
