/*
 * Defines a paralyzing lick. Taste paralyzes whatever actor stands on its placement tile, and
 * TasteAnimated wraps it as an ability whose strength depends on its level. In Init, TasteAnimated
 * builds a Taste from the count entry for the ability's level and registers it with its
 * TargetingPart. It then answers the targeting callbacks. CreateTargetingEvent asks for a
 * direction aim of range 1, OnTargetSelected copies the first trajectory cell into the Taste, and
 * OnTargetConfirmed turns the user and sets the blocking time; Perform then delegates to the
 * TargetingPart. CreateAction builds separate Taste instances with extra count.
 */
using System.Collections.Generic;
using UnityEngine;
using Order = SmartLocalization.GrammaticalNumber;
using Stat = CharacterStatistics.StatType;

public class Taste : GarravexAction {
    public Vector2 placement;
    /// <summary>
    /// Passed as the second argument of Paralyzed.Init; CreateAction may raise it above the
    /// per-level value.
    /// </summary>
    private int count;

    public Taste(int count, float duration) {
        this.count = count;
        this.duration = duration;
    }

    public override ActionResult OnPerform() {
        Level level = actor.game.level;
        Actor target = level.ActorAt(placement);
        // An empty tile is not an error: the method still returns Succeed().
        if (target != null) {
            Paralyzed status = (Paralyzed) StatusEffectIndex.MakeStatusEffect(StatusEffectIndex.PARALYZED);
            status.Init(null, count);
            target.GetComponent<ActiveEffects>().AddStatusEffect(status);
        }
        return Succeed();
    }
}

public class TasteAnimated : AbilityAction, TargetingAction {
    /// <summary>
    /// Name of the animation clip whose length FindActionDuration turns into the action's duration.
    /// </summary>
    private const string CLIP_NAME = "Lick";

    /// <summary>
    /// Indexed by ability level in Init and by the description index in FillInTheBlanks, so it
    /// needs an entry for each level used.
    /// </summary>
    public int[] count;

    protected override void Awake() {
        base.Awake();
        targetingPart = new TargetingPart(this, animationTrigger);
    }

    public override void Init(params object[] args) {
        action = new Taste(count[ability.level], FindActionDuration(CLIP_NAME));
        if (args != null) {
            // A non-null args must hold an int as its first element, which is forwarded to
            // SetAction with the action.
            targetingPart.SetAction(action, (int) args[0]);
        } else {
            targetingPart.SetAction(action);
        }
    }

    public Taste CreateAction(Vector2 position, int extension) {
        // With no ability attached the level falls back to 0; e.g. count {2, 3, 4} and extension 1
        // give a Taste with count 3.
        int level = 0;
        if (ability != null) {
            level = ability.level;
        }
        return new Taste(count[level] + extension, FindActionDuration(CLIP_NAME)) {
            placement = position
        };
    }

    public Dictionary<string, object> CreateTargetingEvent(List<IAction> actions, GameResult gameResult) {
        Actor actor = action.actor;
        Vector3 pos = actor.transform.position;
        // The user's position is truncated to whole tile coordinates before being sent as the
        // shooter cell.
        int x = (int) pos.x;
        int y = (int) pos.y;
        return new Dictionary<string, object> {
            {"shooter", new Vector2(x, y)},
            {"dir", targetingPart.DirectionToClosestTarget(actor)},
            {"range", 1},
            {"mode", Targeting.DIRECTION_AIM},
            {"level", actor.game.level}
        };
    }

    public bool OnTargetSelected(Dictionary<string, object> args) {
        object trajectory = null;
        if (args != null && args.TryGetValue("trajectory", out trajectory)) {
            targetingPart.trajectory = (Vector2[]) trajectory;
            ((Taste) action).placement = targetingPart.trajectory[0];
            return true;
        }
        return false;
    }

    public void OnTargetConfirmed(List<IAction> actions, GameResult gameResult) {
        // The sign of the x difference sets facing: a target tile left of the user gives a
        // negative value.
        action.actor.OnFacingDirectionChanged(targetingPart.trajectory[0].x - action.actor.transform.position.x);
        gameResult.blockingTime = action.duration;
    }

    public override ActionResult Perform(List<IAction> actions, GameResult gameResult) {
        return targetingPart.Perform(actions, gameResult);
    }

    public override string FillInTheBlanks(string description, int index) {
        // Fills {0} with the count for the described level, which need not be the current one.
        return string.Format(description, count[index]);
    }
}
