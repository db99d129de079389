/*
 * Turns a Glide action into a targetable ability that sends the user along a straight line. Init
 * builds the Glide from the damage dice for the current level, plus a flag that is true only at
 * Ability.MAX_LEVEL, and registers it with the TargetingPart. CreateTargetingEvent and
 * TargetingInfo describe a line aim whose cursor starts on the first valid target.
 * OnTargetSelected accepts a trajectory only when CheckTrajectory finds a free landing tile, and
 * OnTargetConfirmed sets a blocking time that grows with the trajectory length. IsValidTarget
 * reuses the same line targeting and check to test one target without user input.
 */
using System.Collections.Generic;
using UnityEngine;
using Order = SmartLocalization.GrammaticalNumber;
using Stat = CharacterStatistics.StatType;

public class GlideAnimated : AbilityAction, TargetingAction {
    private const string CLIP_NAME = "Open";

    public GameObject glidingKasa;
    /// <summary>
    /// Both arrays are indexed by ability level in Init and the targeting builders, and by
    /// description index in FillInTheBlanks.
    /// </summary>
    public Dice[] damage;
    public int[] range;

    protected override void Awake() {
        base.Awake();
        targetingPart = new TargetingPart(this, animationTrigger);
    }

    public override void Init(params object[] args) {
        action = new Glide(glidingKasa, damage[ability.level], ability.level == Ability.MAX_LEVEL, FindActionDuration(CLIP_NAME));
        if (args != null) {
            targetingPart.SetAction(action, (int) args[0]);
        } else {
            targetingPart.SetAction(action);
        }
    }

    public Dictionary<string, object> CreateTargetingEvent(List<IAction> actions, GameResult gameResult) {
        Actor actor = action.actor;
        Vector3 pos = actor.transform.position;
        int x = (int) pos.x;
        int y = (int) pos.y;
        Vector2 shooter = new Vector2(x, y);
        List<Vector2> targets = targetingPart.ValidShootingLineTargets(action.actor, range[ability.level]);
        // With no valid target, the cursor rests on the user's own tile.
        Vector2 cursor = targets.Count == 0 ? shooter : targets[0];
        return new Dictionary<string, object> {
            {"shooter", shooter},
            {"los", action.actor.fov},
            {"range", range[ability.level]},
            {"mode", Targeting.LINE_AIM},
            {"cursor", cursor},
            {"targets", targets},
            {"level", action.actor.game.level},
            {"reflective", false},
            {"shooting", true}
        };
    }

    /// <summary>
    /// Builds the same line-aim dictionary as CreateTargetingEvent, but for whatever actor is
    /// passed in, as IsValidTarget needs.
    /// </summary>
    public Dictionary<string, object> TargetingInfo(Actor actor) {
        Vector3 pos = actor.transform.position;
        int x = (int) pos.x;
        int y = (int) pos.y;
        Vector2 shooter = new Vector2(x, y);
        // Creates the TargetingPart here when it is null, so this call does not depend on it
        // having been set already.
        if (targetingPart == null) {
            targetingPart = new TargetingPart(this, animationTrigger);
        }
        List<Vector2> targets = targetingPart.ValidShootingLineTargets(actor, range[ability.level]);
        Vector2 cursor = targets.Count == 0 ? shooter : targets[0];
        return new Dictionary<string, object> {
            {"shooter", shooter},
            {"los", actor.fov},
            {"range", range[ability.level]},
            {"mode", Targeting.LINE_AIM},
            {"cursor", cursor},
            {"targets", targets},
            {"level", actor.game.level},
            {"reflective", false},
            {"shooting", true}
        };
    }

    public bool OnTargetSelected(Dictionary<string, object> args) {
        object trajectory = null;
        if (args != null && args.TryGetValue("trajectory", out trajectory)) {
            Vector2[] trajectoryArray = (Vector2[]) trajectory;
            // A rejected line leaves the previous trajectory untouched, logs a localized message
            // and makes the method return false.
            if (CheckTrajectory(trajectoryArray, action.actor.game.level)) {
                targetingPart.trajectory = trajectoryArray;
                ((Glide) action).trajectory = trajectoryArray;
                return true;
            } else {
                EventManager.TriggerEvent("log", new Dictionary<string, object> {
                    {"message", LocalizationManager.instance.GetLocalizedValue("glide_unusable_needs_empty_tile")}
                });
            }
        }
        return false;
    }

    public void OnTargetConfirmed(List<IAction> actions, GameResult gameResult) {
        action.actor.OnFacingDirectionChanged(targetingPart.trajectory[0].x - action.actor.transform.position.x);
        // Covers the opening clip plus flight over every cell; e.g. a 4-cell trajectory adds 4 ×
        // Glide.FLYING_TIME to action.duration.
        gameResult.blockingTime = action.duration + Glide.FLYING_TIME * targetingPart.trajectory.Length;
    }

    public override ActionResult Perform(List<IAction> actions, GameResult gameResult) {
        return targetingPart.Perform(actions, gameResult);
    }

    protected override bool OnCanPerform(bool isPlayer, Actor actor) {
        // An immobilized actor can't glide; the log message is sent only when the player is the
        // one trying.
        if (!actor.status.canMove) {
            if (isPlayer) {
                EventManager.TriggerEvent("log", new Dictionary<string, object> {
                    {"message", LocalizationManager.instance.GetLocalizedValue("ability_unusable_immobilized")}
                });
            }
            return false;
        }
        return true;
    }

    public bool IsValidTarget(Actor actor, Actor target) {
        Vector2 position = new Vector2(target.transform.position.x, target.transform.position.y);
        LineTargeting targeting = new LineTargeting();
        targeting.Init(TargetingInfo(actor));
        // The target is valid only if this line passes CheckTrajectory and the target's own tile
        // appears among its cells.
        Vector2[] trajectory = targeting.GetTrajectoryForTarget(position);
        if (CheckTrajectory(trajectory, target.game.level)) {
            foreach (Vector2 pos in trajectory) {
                if (pos == position) {
                    return true;
                }
            }
        }
        return false;
    }

    private bool CheckTrajectory(Vector2[] trajectory, Level level) {
        // Needs at least two cells and no actor on the first cell of the line.
        if (trajectory.Length < 2 || level.ActorAt(trajectory[0]) != null) {
            return false;
        }
        // Scans from the far end for any cell that has no actor and is traversable; e.g. for
        // [empty floor, enemy, wall] the wall and the enemy fail and the floor passes. mapLayer is
        // indexed [y, x].
        for (int i = trajectory.Length - 1; i >= 0; i--) {
            Vector2 coord = trajectory[i];
            if (level.ActorAt(coord) == null && level.mapLayer[(int) coord.y, (int) coord.x].traversable) {
                return true;
            }
        }
        return false;
    }

    public override string FillInTheBlanks(string description, int index) {
        // {0} receives the range and {1} the damage dice as rendered by AsString.
        return string.Format(description, range[index], damage[index].AsString());
    }
}
