/*
 * Implements a dash that slashes every actor along a straight line and leaves the user on the last
 * free tile of that line. KazekiriAnimated asks for a direction aim and trims any chosen line with
 * CheckTrajectory, so that it ends on the farthest tile with no actor that is traversable. It
 * passes the trimmed line to Kazekiri, which attacks each occupant and then moves the user to the
 * final cell. IsValidTarget and OnTargetSelected share the private trajectory field: a successful
 * check leaves a trimmed line there, and the next selection uses it and clears it. Smokescreen in
 * the same file fills chosen tiles with smoke clouds, replacing any already there.
 */
using System.Collections.Generic;
using UnityEngine;
using Order = SmartLocalization.GrammaticalNumber;
using Stat = CharacterStatistics.StatType;

public class Kazekiri : GarravexAction {
    public Vector2[] trajectory;
    private int bonusDamage;
    private AudioClip sfx;

    public Kazekiri(int bonusDamage, AudioClip sfx, float duration) {
        this.bonusDamage = bonusDamage;
        this.sfx = sfx;
        this.duration = duration;
    }

    public override ActionResult OnPerform() {
        Level level = actor.game.level;
        bool hitsAnything = false;
        // Each occupied cell gets one attack with the user's damage plus the bonus, and a miss
        // does not stop the loop.
        for (int i = 0; i < trajectory.Length; i++) {
            Vector2 coord = trajectory[i];
            Actor target = level.ActorAt(coord);
            if (target != null) {
                Attack attack = new Attack(actor.stats.Damage() + bonusDamage, actor.stats.ToHit());
                if (attack.Perform(this, actor, target).hit) {
                    hitsAnything = true;
                }
            }

        }
        // The sound plays once, however many attacks hit.
        if (hitsAnything) {
            EventManager.TriggerEventOneArg("play sfx", sfx);
        }
        game.level.DirtyUnitVisibility();
        // The last cell is the landing tile; when the line came through OnTargetSelected,
        // CheckTrajectory has made it free of actors and traversable.
        actor.SetPosition(trajectory[trajectory.Length - 1], true);
        game.level.RegeneratePathsAroundPoint(trajectory[trajectory.Length - 1]);
        if (actor.brain.IsPlayer()) {
            game.level.RefreshVisibility(actor.fov);
        }
        return Succeed();
    }
}

public class KazekiriAnimated : AbilityAction, TargetingAction {
    private const string CLIP_NAME = "DeadlyLine";

    public int[] bonusDamage;
    public int[] range;
    public AudioClip sfx;

    private ArrayUtil arrayUtil;
    /// <summary>
    /// Line cached by IsValidTarget for the next OnTargetSelected; an empty array means nothing is
    /// cached.
    /// </summary>
    private Vector2[] trajectory;
    /// <summary>
    /// Looked up once in Awake and used by OnDelayedPerform, which calls it without a null check.
    /// </summary>
    private EffectDestroyer effectDestroyer;

    protected override void Awake() {
        base.Awake();
        targetingPart = new TargetingPart(this, animationTrigger);
        arrayUtil = new ArrayUtil();
        trajectory = new Vector2[0];
        effectDestroyer = GetComponent<EffectDestroyer>();
    }

    public override void Init(params object[] args) {
        action = new Kazekiri(bonusDamage[ability.level], sfx, FindActionDuration(CLIP_NAME));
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
        return new Dictionary<string, object> {
            {"shooter", new Vector2(x, y)},
            {"dir", targetingPart.DirectionToClosestTarget(actor)},
            {"range", range[ability.level]},
            {"mode", Targeting.DIRECTION_AIM},
            {"level", actor.game.level},
            {"shooting", false},
            {"excludeLast", true}
        };
    }

    /// <summary>
    /// Builds the same direction-aim dictionary as CreateTargetingEvent, but for the actor passed
    /// in, creating the TargetingPart when it is null.
    /// </summary>
    public Dictionary<string, object> TargetingInfo(Actor actor) {
        Vector3 pos = actor.transform.position;
        int x = (int) pos.x;
        int y = (int) pos.y;
        if (targetingPart == null) {
            targetingPart = new TargetingPart(this, animationTrigger);
        }
        return new Dictionary<string, object> {
            {"shooter", new Vector2(x, y)},
            {"dir", targetingPart.DirectionToClosestTarget(actor)},
            {"range", range[ability.level]},
            {"mode", Targeting.DIRECTION_AIM},
            {"level", actor.game.level},
            {"shooting", false},
            {"excludeLast", true}
        };
    }

    public bool OnTargetSelected(Dictionary<string, object> args) {
        /* The targetValidator may have set the trajectory to include a valid target. */
        if (trajectory.Length > 0) {
            targetingPart.trajectory = trajectory;
            ((Kazekiri) action).trajectory = trajectory;
            // The cache is cleared after use, so a later selection falls back to the trajectory in
            // args.
            trajectory = new Vector2[0];
            return true;
        }
        
        object selectedTrajectory = null;
        if (args != null && args.TryGetValue("trajectory", out selectedTrajectory)) {
            // A line with no free traversable tile comes back empty and the selection is rejected.
            Vector2[] newTrajectory = CheckTrajectory((Vector2[]) selectedTrajectory, action.actor.game.level);
            if (newTrajectory.Length > 0) {
                targetingPart.trajectory = newTrajectory;
                ((Kazekiri) action).trajectory = newTrajectory;
                return true;
            }
        }
        return false;
    }

    public void OnTargetConfirmed(List<IAction> actions, GameResult gameResult) {
        // The sign of the x difference to the first cell sets which way the user faces.
        action.actor.OnFacingDirectionChanged(targetingPart.trajectory[0].x - action.actor.transform.position.x);
        gameResult.blockingTime = action.duration;
    }

    public override ActionResult Perform(List<IAction> actions, GameResult gameResult) {
        return targetingPart.Perform(actions, gameResult);
    }

    public bool IsValidTarget(Actor actor, Actor target) {
        Vector2 position = new Vector2(target.transform.position.x, target.transform.position.y);
        DirectionTargeting targeting = new DirectionTargeting();
        targeting.Init(TargetingInfo(actor));
        // This stores the checked trajectory in the cache as a side effect; the cache is cleared
        // when the target turns out not to be on it.
        trajectory = CheckTrajectory(targeting.GetTrajectoryForTarget(position), target.game.level);

        // E.g. an enemy beyond the trimmed end is not among the kept cells, so the check fails.
        foreach (Vector2 pos in trajectory) {
            if (pos == position) {
                return true;
            }
        }
        trajectory = new Vector2[0];
        return false;
    }

    private Vector2[] CheckTrajectory(Vector2[] trajectory, Level level) {
        if (trajectory.Length == 0) {
            return new Vector2[0];
        }
        int trajectoryEnd = -1;                     /* All trajectory end up at a location occupiable by a Kasa */
        // Scans backwards so the kept line is as long as possible; e.g. [enemy, empty, wall] stops
        // at index 1. An occupied or untraversable last cell never ends the line.
        for (int i = trajectory.Length - 1; i >= 0; i--) {
            Vector2 coord = trajectory[i];
            if (level.ActorAt(coord) == null && level.mapLayer[(int) coord.y, (int) coord.x].traversable) {
                trajectoryEnd = i;
                break;
            }
        }
        if (trajectoryEnd >= 0) {
            // Keeps cells 0 through trajectoryEnd, so the example above returns [enemy, empty].
            return arrayUtil.Sub<Vector2>(trajectory, 0, trajectoryEnd + 1);
        }
        return new Vector2[0];
    }

    protected override bool OnCanPerform(bool isPlayer, Actor actor) {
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

    public override void OnDelayedPerform() {
        base.OnDelayedPerform();
        // Every cell except the last, which is the landing tile, has its effects destroyed; e.g. a
        // 4-cell trajectory passes 3 positions.
        int trajectoryLength = targetingPart.trajectory.Length - 1;
        Vector3[] targetPositions = new Vector3[trajectoryLength];
        for (int i = 0; i < trajectoryLength; i++) {
            targetPositions[i] = targetingPart.trajectory[i];
        }
        effectDestroyer.DestroyEffects(targetPositions, action.actor.game.level);
    }

    public override string FillInTheBlanks(string description, int index) {
        // {0} receives the bonus damage.
        return string.Format(description, bonusDamage[index]);
    }
}


/*-----------------------------Smokescreen-----------------------------*/
public class Smokescreen : GarravexAction {
    public Vector2[] trajectory;
    private int lifetime;
    private int evasionBonus;

    public Smokescreen(int lifetime, int evasionBonus, float duration) {
        this.lifetime = lifetime;
        this.evasionBonus = evasionBonus;
        this.duration = duration;
    }

    public override ActionResult OnPerform() {
        Level level = actor.game.level;
        EffectPile effectPile = null;
        foreach (Vector2 coord in trajectory) {
            // Any smoke cloud already on the tile is removed first, so casting again replaces
            // clouds instead of stacking them.
            effectPile = level.EffectsAt(coord);
            if (effectPile != null) {
                effectPile.RemoveEffect(EffectIndex.SMOKE_CLOUD);
            }
            SmokeCloud smoke = EffectIndex.MakeEffect(EffectIndex.SMOKE_CLOUD, coord).GetComponent<SmokeCloud>();
            smoke.Init(actor, lifetime, evasionBonus, level);
            level.AddEffect(smoke);
        }

        // Visibility is marked dirty and paths around the user are rebuilt once, after every cloud
        // is placed; the player's field of view is refreshed only when the user's visibility.inFov
        // is set.
        level.DirtyVisibility();
        level.RegeneratePathsAroundPoint(actor.transform.position);
        if (actor.visibility.inFov) {
            level.RefreshVisibility(game.playerMonster.fov);
        }
        return Succeed();
    }
}

public class SmokescreenAnimated : AbilityAction, TargetingAction {
    private const string CLIP_NAME = "SmokeBomb";

    public int[] range;
    public int[] lifetime;
    public int[] evasionBonus;

    protected override void Awake() {
        base.Awake();
        targetingPart = new TargetingPart(this, animationTrigger);
    }

    public override void Init(params object[] args) {
        action = new Smokescreen(lifetime[ability.level], evasionBonus[ability.level], FindActionDuration(CLIP_NAME));
        if (args != null) {
            targetingPart.SetAction(action, (int) args[0]);
        } else {
            targetingPart.SetAction(action);
        }
    }

    public Dictionary<string, object> CreateTargetingEvent(List<IAction> actions, GameResult gameResult) {
        Actor actor = action.actor;
        Vector3 pos = actor.transform.position;
        // Radius aim sized by the level's range; unlike Kaiten, this dictionary also sets include
        // shooter to true.
        return new Dictionary<string, object> {
            {"shooter", new Vector2(pos.x, pos.y)},
            {"los", action.actor.fov},
            {"range", range[ability.level]},
            {"mode", Targeting.RADIUS_AIM},
            {"level", actor.game.level},
            {"reflective", false},
            {"include shooter", true}
        };
    }

    public bool OnTargetSelected(Dictionary<string, object> args) {
        object trajectory = null;
        if (args != null && args.TryGetValue("trajectory", out trajectory)) {
            targetingPart.trajectory = (Vector2[]) trajectory;
            ((Smokescreen) action).trajectory = targetingPart.trajectory;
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
        // {0} receives the lifetime and {1} the evasion bonus.
        return string.Format(description, lifetime[index], evasionBonus[index]);
    }
}
