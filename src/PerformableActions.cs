/*
 * Implements a whirlwind that can paralyze actors in a radius around the user. KaitenAnimated sets
 * up a radius aim of 1 and copies the selected cells into the Kaiten action. Kaiten.OnPerform
 * takes the paralysis length from the user's TasteAnimated ability when it finds one. It then
 * rolls once against the chance for each occupied cell, and plays the sound up to three times with
 * staggered delays.
 */
using System.Collections.Generic;
using UnityEngine;

public class Kaiten : GarravexAction {
    public Vector2[] trajectory;
    private float chance;
    private int extension;
    private AudioClip sfx;

    public Kaiten(float chance, int extension, AudioClip sfx, float duration) {
        this.chance = chance;
        this.extension = extension;
        this.sfx = sfx;
        this.duration = duration;
    }

    public override ActionResult OnPerform() {
        // Length used when no TasteAnimated is found: 3 plus the bonus, e.g. bonus 1 gives 4.
        int length = extension + 3;
        AnimatedAction[] actions = actor.actionPool.GetInstantiatedActions();
        // Starts at index 1, so slot 0 is never examined. A HiddenAbility is unwrapped to its
        // hidden action; if that is null, the type stays HiddenAbility and the entry is skipped.
        for (int i = 1; i < actions.Length; i++) {
            AnimatedAction act = actions[i];
            System.Type type = act.GetType();
            if (type == typeof(HiddenAbility)) {
                act = ((HiddenAbility) act).GetHiddenAction();
                if (act != null) {
                    type = act.GetType();
                }
            }
            if (type == typeof(TasteAnimated)) {
                Ability ability = ((AbilityAction) act).ability;
                // A negative level is clamped to 0 so count can be indexed; e.g. count {2, 3, 4}
                // at level 1 with bonus 1 gives 4.
                int level = ability.level < 0 ? 0 : ability.level;
                length = ((TasteAnimated) act).count[level] + extension;
                break;
            }
        }
        Level level2 = actor.game.level;
        int affectedActors = 0;
        foreach (Vector2 coord in trajectory) {
            Actor target = level2.ActorAt(coord);
            // Each occupied cell gets its own roll against chance.
            if (target != null && Random.value < chance) {
                affectedActors++;
                Paralyzed status = (Paralyzed) StatusEffectIndex.MakeStatusEffect(StatusEffectIndex.PARALYZED);
                status.Init(null, length);
                target.GetComponent<ActiveEffects>().AddStatusEffect(status);
            }
        }

        // At most three plays, with delays 0.25 apart; e.g. five paralyzed actors give plays with
        // delays 0, 0.25 and 0.5.
        int iterations = Mathf.Min(3, affectedActors);
        for (int i = 0; i < iterations; i++) {
            EventManager.TriggerEvent("play sfx params", new Dictionary<string, object> {
                {"sfx", sfx},
                {"delay", 0.25f * i}
            });
        }
        return Succeed();
    }
}

public class KaitenAnimated : AbilityAction, TargetingAction {
    private const string CLIP_NAME = "SummonWind";

    public float[] chance;
    public int[] bonusCount;
    public AudioClip sfx;

    protected override void Awake() {
        base.Awake();
        targetingPart = new TargetingPart(this, animationTrigger);
    }

    public override void Init(params object[] args) {
        action = new Kaiten(chance[ability.level], bonusCount[ability.level], sfx, FindActionDuration(CLIP_NAME));
        if (args != null) {
            targetingPart.SetAction(action, (int) args[0]);
        } else {
            targetingPart.SetAction(action);
        }
    }

    public Dictionary<string, object> CreateTargetingEvent(List<IAction> actions, GameResult gameResult) {
        Actor actor = action.actor;
        Vector3 pos = actor.transform.position;
        return new Dictionary<string, object> {
            {"shooter", new Vector2(pos.x, pos.y)},
            {"los", action.actor.fov},
            {"range", 1},
            {"mode", Targeting.RADIUS_AIM},
            {"level", actor.game.level},
            {"reflective", false}
        };
    }

    public bool OnTargetSelected(Dictionary<string, object> args) {
        object trajectory = null;
        if (args != null && args.TryGetValue("trajectory", out trajectory)) {
            targetingPart.trajectory = (Vector2[]) trajectory;
            ((Kaiten) action).trajectory = targetingPart.trajectory;
            return true;
        }
        return false;
    }

    public void OnTargetConfirmed(List<IAction> actions, GameResult gameResult) {
        gameResult.blockingTime = action.duration;
    }

    public override ActionResult Perform(List<IAction> actions, GameResult gameResult) {
        return targetingPart.Perform(actions, gameResult);
    }

    public override string FillInTheBlanks(string description, int index) {
        // chance is shown as a percentage, e.g. 0.5 becomes 50, followed by the bonus count.
        return string.Format(description, chance[index] * 100, bonusCount[index]);
    }
}
