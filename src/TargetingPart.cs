/*
 * Carries the targeting step of a TargetingAction across repeated Perform calls. From IDLE it
 * checks CanPerform, raises "targeting mode" and subscribes to "target selected", then returns
 * NOT_DONE with short blocking until the event arrives. TargetSelectedListener unsubscribes,
 * records the trajectory and the first actor on it, and sets CONFIRMED or CANCELLED depending on
 * OnTargetSelected, so the next Perform either confirms and saves the action or fails. The
 * NOT_NEEDED state skips the event round trip and builds the target mode directly. The helper
 * methods give default directions and ordered lists of valid targets, all sharing one
 * visibleHostiles list.
 */
using System.Collections.Generic;
using UnityEngine;

public class TargetingPart {

    private const int IDLE      = 0;
    private const int WAITING_FOR_TARGET   = 1;
    private const int CANCELLED = 2;
    private const int CONFIRMED  = 3;
    /// <summary>
    /// Public so callers can pass it to SetAction(action, state) to skip interactive selection.
    /// </summary>
    public static int NOT_NEEDED = 4;

    public Vector2[] trajectory;

    private int state;
    private GarravexAction action;
    private string animationTrigger;
    private TargetingAction targetingAction;

    /// <summary>
    /// Set by the listener, and used by ValidShootingLineTargets to move the same actor to the
    /// front of its list.
    /// </summary>
    private Actor lastTargetedActor;

    /// <summary>
    /// Passed to actor.VisibleHostiles by each helper instead of allocating a new list on every
    /// call.
    /// </summary>
    private List<Actor> visibleHostiles;

    public TargetingPart(TargetingAction targetingAction, string animationTrigger) {
        this.targetingAction = targetingAction;
        this.animationTrigger = animationTrigger;
        visibleHostiles = new List<Actor>();
    }

    public void SetAction(GarravexAction action, int state) {
        this.action = action;
        this.state = state;
    }

    public void SetAnimationTrigger(string animationTrigger) {
        this.animationTrigger = animationTrigger;
    }

    /// <summary>
    /// Resetting to IDLE makes the next Perform start a fresh selection.
    /// </summary>
    public void SetAction(GarravexAction action) {
        SetAction(action, IDLE);
    }

    public ActionResult Perform(List<IAction> actions, GameResult gameResult) {
        // While waiting for the event, each call only asks to be polled again after 0.01 s.
        if (state == WAITING_FOR_TARGET) {
            gameResult.blockingTime = 0.01f;
            return ActionResult.NOT_DONE;
        }

        // The state is not reset here, so later calls keep failing until SetAction changes it.
        if (state == CANCELLED) {
            gameResult.blockingTime = 0.1f;
            return ActionResult.FAILURE;
        }

        if (state == CONFIRMED) {
            targetingAction.OnTargetConfirmed(actions, gameResult);
            // The cast requires targetingAction to also be an AnimatedAction.
            AnimatedAction savedAction = (AnimatedAction)targetingAction;
            action.actor.SaveAction(savedAction, animationTrigger);
            return action.Succeed();    
        }

        if (state == NOT_NEEDED) {
            // Builds the same event arguments as the interactive path, so the trajectories come
            // from the target mode rather than from a player choice.
            Dictionary<string, object> args = targetingAction.CreateTargetingEvent(actions, gameResult);
            ITargetMode targetMode = Targeting.MakeTargetMode(args);
            // To be consistent, we perform not only Targeting.instance.SelectTarget(), but also Targeting.instance.OnTargetSelected()
            // even though it wasn't really required
            if (!targetingAction.OnTargetSelected(new Dictionary<string, object> {{"trajectory", targetMode.GetTrajectory()},
                                                                  {"secondary trajectory", targetMode.GetSecondaryTrajectory()}})) {
                return action.Fail();
            }
            targetingAction.OnTargetConfirmed(actions, gameResult);
            // When the actor is hidden from the player, the action is not saved for animation: it
            // runs at once through OnDelayedPerform with no blocking time.
            if (action.actor.visibility.playerVisible) {
                action.actor.SaveAction((AnimatedAction)targetingAction, animationTrigger);
            }
            else {
                gameResult.blockingTime = 0f;
                targetingAction.OnDelayedPerform();
            }
            return action.Succeed();    
        }

        if (!targetingAction.CanPerform(action.actor)) {
            return action.Fail();
        }

        // The IDLE path. After this the state is WAITING_FOR_TARGET until TargetSelectedListener
        // runs.
        EventManager.TriggerEvent("targeting mode", targetingAction.CreateTargetingEvent(actions, gameResult));
        EventManager.StartListening("target selected", TargetSelectedListener);
        state = WAITING_FOR_TARGET;
        gameResult.blockingTime = 0.01f;
        return ActionResult.NOT_DONE;
    }

    public Vector3 DirectionToClosestTarget(Actor actor) {
        actor.VisibleHostiles(visibleHostiles);
        if (visibleHostiles.Count > 0) {
            // AI heuristic: choose the first visible hostile as default target for convenience reasons.    
            return visibleHostiles[0].transform.position - actor.transform.position;
        }

        // If no hostiles are visible, we instead try to find the direction of current actor's momentum.
        // Fallback is used and consists of current actor's horizontal facing direction.
        Vector3 fallbackDirection = new Vector3(actor.facingRight ? 1 : -1, 0);
        // A zero previousPosition is treated as having no known last move, and the fallback
        // direction is used.
        if (actor.previousPosition != Vector3.zero) {
            Vector3 momentumDirection = actor.transform.position - actor.previousPosition;
            if (momentumDirection != Vector3.zero) {
                // A straight move is reduced to unit steps, so moving from (5,5) to (5,2) gives
                // (0,-3), which becomes (0,-1).
                if (momentumDirection.x == 0 || momentumDirection.y == 0) {
                    // Normalizing direction
                    momentumDirection.x /= momentumDirection.x == 0 ? 1 : Mathf.Abs(momentumDirection.x);
                    momentumDirection.y /= momentumDirection.y == 0 ? 1 : Mathf.Abs(momentumDirection.y);
                    return momentumDirection;
                }
                else {
                    // Diagonal movement doesn't provide the needed direction
                    return fallbackDirection;
                }
            }
        }

        return fallbackDirection;
    }

    // Useful when targeting items on ground - we might need to know where to shift tile indicator to.
    public Vector3 InDirectionOfAnItem(Actor actor, int itemIndex) {
        // Checks the neighbouring tiles in SquareGrid.DIRS order and returns the first that holds
        // the item, or the zero vector if none does.
        foreach (Vec2d dir in SquareGrid.DIRS) {
            Vector3 dir3 = new Vector3(dir.x, dir.y);
            Pile itemsPile = actor.game.level.ItemsAt(actor.transform.position + dir3);
            if (itemsPile != null && itemsPile.Contains(itemIndex)) {
                   return dir3;
            }
        }
        return Vector3.zero;
    }

    // Useful when targeting effects such as traps - we might need to know where to shift tile indicator to.
    public Vector3 InDirectionOfAnEffect(Actor actor, int effectIndex) {
        // Same search as InDirectionOfAnItem, but over effect piles.
        foreach (Vec2d dir in SquareGrid.DIRS) {
            Vector3 dir3 = new Vector3(dir.x, dir.y);
            EffectPile effectsPile = actor.game.level.EffectsAt(actor.transform.position + dir3);
            if (effectsPile != null && effectsPile.Contains(effectIndex)) {
                return dir3;
            }
        }
        return Vector3.zero;
    }

    public List<Vector2> ValidShootingLineTargets(Actor actor) {
        // Passes a range of 0 on to Brezenham.CanMakeShootingLine.
        return ValidShootingLineTargets(actor, 0);
    }

    public List<Vector2> ValidShootingLineTargets(Actor actor, int range) {
        Vector3 actorPos = actor.transform.position;
        Level level = actor.game.level;
        List<Vector2> targets = new List<Vector2>();
        Vector3 targetForCurrentSelection = Vector3.zero;
        actor.VisibleHostiles(visibleHostiles);
        foreach (Actor hostile in visibleHostiles) {
            Vector3 candidatePos = hostile.transform.position;
            if (Brezenham.CanMakeShootingLine(actorPos, candidatePos, range, level)) {
                targets.Add(candidatePos);
                // The last targeted actor's current position is recorded so it can be moved to the
                // front, even if that actor has moved since it was selected.
                if (hostile == lastTargetedActor) {
                    targetForCurrentSelection = candidatePos;//The cursor target position might have changed
                }
            }
        }

        if (targets.Contains(targetForCurrentSelection)) //Move to the front of the list
        {
            targets.Remove(targetForCurrentSelection);
            targets.Insert(0, targetForCurrentSelection);
        }

        return targets;
    }

    public List<Vector2> ValidMovingLineTargets(Actor actor, int range) {
        Vector3 actorPos = actor.transform.position;
        Level level = actor.game.level;
        actor.VisibleHostiles(visibleHostiles);
        List<Vector2> targets = new List<Vector2>();
        foreach (Actor hostile in visibleHostiles) {
            Vector3 candidatePos = hostile.transform.position;
            if (Brezenham.CanMakeMoveLine(actorPos, candidatePos, range, level)) {
                targets.Add(candidatePos);
            }
        }
        // Sorts by straight-line distance, nearest first.
        targets.Sort((Vector2 a, Vector2 b) => Vector3.Distance(actorPos, a).CompareTo(Vector3.Distance(actorPos, b)));
        return targets;
    }

    public List<Vector2> ValidInAreaTargets(Actor actor, int range) {
        Vector3 actorPos = actor.transform.position;
        Level level = actor.game.level;
        actor.VisibleHostiles(visibleHostiles);
        List<Vector2> targets = new List<Vector2>();
        foreach (Actor hostile in visibleHostiles) {
            Vector3 candidatePos = hostile.transform.position;
            // A range of 2 accepts distances below 3, so a hostile at a (2,2) offset (about 2.83)
            // still qualifies.
            if (Vector3.Distance(actorPos, candidatePos) < range + 1) {
                // The tile checked is the one behind the hostile, opposite its facing: a hostile
                // facing right at (4,3) gives (3,3).
                Vector2 targetTile = new Vector2(candidatePos.x, candidatePos.y) + (hostile.facingRight ? new Vector2(-1, 0) : new Vector2(1, 0));
                Actor actorInTargetedTile = level.ActorAt(targetTile);
                if (actor.CanOccupy(targetTile)) {
                    if (actorInTargetedTile == null || actorInTargetedTile == actor) {
                        // The list holds the hostile's own position, not the tile behind it that
                        // was checked.
                        targets.Add(candidatePos);//the target tile must be free
                    }   
                }
            }
        }
        targets.Sort((Vector2 a, Vector2 b) => Vector3.Distance(actorPos, a).CompareTo(Vector3.Distance(actorPos, b)));
        return targets;
    }

    private void TargetSelectedListener(Dictionary<string, object> args) {
        // Unsubscribing first means each subscription handles only one selection.
        EventManager.StopListening("target selected", TargetSelectedListener);
        object trajectoryObject;
        if (args != null && args.TryGetValue("trajectory", out trajectoryObject)) {
            trajectory = (Vector2[])trajectoryObject;
            Level level = targetingAction.GetActor().game.level;
            foreach (Vector2 tile in trajectory) {
                Actor actorInTile = level.ActorAt(tile);
                if (actorInTile != null) {
                    lastTargetedActor = actorInTile;
                    break;
                }
            }
        }
        // This still runs when args is null or has no trajectory, and its result alone decides
        // between CONFIRMED and CANCELLED.
        if (targetingAction.OnTargetSelected(args)) {
            state = CONFIRMED;
        }
        else {   
            state = CANCELLED;
        }
    }

}
