/*
 * Implements a strike from behind: the user steps onto the tile behind a chosen actor and attacks
 * it with scaled damage. BlindSpotAnimated offers targets in an area around the user. Its
 * OnTargetSelected works out the tile the target has its back to, and stores that tile and the
 * target on the BlindSpot only if the user can stand there. BlindSpot.OnPerform then moves the
 * user if needed and updates paths and visibility. It makes one Attack, plays the sound on a hit
 * and turns the user to face the same way as the target.
 */
using System.Collections.Generic;
using UnityEngine;
using Order = SmartLocalization.GrammaticalNumber;
using Stat = CharacterStatistics.StatType;

public class BlindSpot : GarravexAction {
    public Vector2 position;
    public Actor target;
    /// <summary>
    /// Multiplies the user's Damage() in the attack; toHitPenalty is added to ToHit() as is, so a
    /// negative value lowers the to-hit value.
    /// </summary>
    private int multiplier;
    private int toHitPenalty;
    private AudioClip sfx;

    public BlindSpot(int multiplier, int toHitPenalty, AudioClip sfx, float duration) {
        this.multiplier = multiplier;
        this.toHitPenalty = toHitPenalty;
        this.sfx = sfx;
        this.duration = duration;
    }

    public override ActionResult OnPerform() {
        // If the user already stands on the tile behind the target, there is no move and no
        // visibility or path update.
        if (actor.transform.position != new Vector3(position.x, position.y, 0)) {
            // Unit visibility is marked dirty before the move and paths around the new tile are
            // rebuilt after it; the field of view is recomputed only for the player.
            game.level.DirtyUnitVisibility();
            actor.SetPosition(position, true);
            game.level.RegeneratePathsAroundPoint(position);
            if (actor.brain.IsPlayer()) {
                game.level.RefreshVisibility(actor.fov);
            }
        }

        Attack attack = new Attack(actor.stats.Damage() * multiplier, actor.stats.ToHit() + toHitPenalty);
        if (attack.Perform(this, actor, target).hit) {
            EventManager.TriggerEventOneArg("play sfx", sfx);
        }
        // Because the user stands on the side the target faces away from, facing the same way
        // leaves the user looking at the target's back.
        actor.OnFacingDirectionChanged(target.facingRight ? 1 : -1);
        return Succeed();
    }
}

public class BlindSpotAnimated : AbilityAction, TargetingAction {
    private const string CLIP_NAME = "StrikeFromBehind";

    public int[] range;
    public int[] multiplier;
    public int[] toHitPenalty;
    public AudioClip sfx;

    protected override void Awake() {
        base.Awake();
        targetingPart = new TargetingPart(this, animationTrigger);
    }

    public override void Init(params object[] args) {
        action = new BlindSpot(multiplier[ability.level], toHitPenalty[ability.level], sfx, FindActionDuration(CLIP_NAME));
        if (args != null) {
            targetingPart.SetAction(action, (int) args[0]);
        } else {
            targetingPart.SetAction(action);
        }
    }

    public Dictionary<string, object> CreateTargetingEvent(List<IAction> actions, GameResult gameResult) {
        Actor actor = action.actor;
        Vector3 pos = actor.transform.position;
        Vector2 shooter = new Vector2(pos.x, pos.y);
        // Targets come from an area whose size is the level's range; the cursor starts on the
        // first one or on the user's tile.
        List<Vector2> targets = targetingPart.ValidInAreaTargets(actor, range[ability.level]);
        return new Dictionary<string, object> {
            {"shooter", shooter},
            {"cursor", targets.Count > 0 ? targets[0] : shooter},
            {"range", range[ability.level]},
            {"los", actor.fov},
            {"level", actor.game.level},
            {"mode", Targeting.IN_AREA_AIM},
            {"targets", targets}
        };
    }

    public bool OnTargetSelected(Dictionary<string, object> args) {
        object trajectory = null;
        if (args != null && args.TryGetValue("trajectory", out trajectory)) {
            targetingPart.trajectory = (Vector2[]) trajectory;
            Actor actor = action.actor;
            Level level = actor.game.level;
            Vector3 point = targetingPart.trajectory[0];
            Actor target = level.ActorAt(point);
            // An empty tile is rejected, and the user can't pick itself.
            if (target != null && target != actor) {
                // A target at (5, 3) facing right gives (4, 3); facing left it gives (6, 3).
                Vector3 newPos = point + (target.facingRight ? new Vector3(-1, 0) : new Vector3(1, 0));
                Actor actorBehindTarget = level.ActorAt(newPos);
                // The tile must be occupiable by the user and either empty or already holding the
                // user, so another actor standing behind the target blocks the strike.
                if (actor.CanOccupy(newPos) && (actorBehindTarget == null || actorBehindTarget == actor)) {
                    ((BlindSpot) action).position = newPos;
                    ((BlindSpot) action).target = target;
                    return true;
                }
            }
        }
        return false;
    }

    public void OnTargetConfirmed(List<IAction> actions, GameResult gameResult) {
        gameResult.blockingTime = action.duration;
    }

    public override ActionResult Perform(List<IAction> actions, GameResult gameResult) {
        return targetingPart.Perform(actions, gameResult);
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

    public override string FillInTheBlanks(string description, int index) {
        // {0} receives the multiplier, {1} the to-hit penalty and {2} the range.
        return string.Format(description, multiplier[index], toHitPenalty[index], range[index]);
    }
}
