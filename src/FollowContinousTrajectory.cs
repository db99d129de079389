/*
 * Moves a projectile sprite smoothly between the cells of a trajectory, where the base
 * FollowTrajectory jumps from cell to cell. Init places it on cell 0 and checks that cell for a
 * hit. Each Update lerps from currentPos to nextPos, and when a step's time is up it checks the
 * cell it reached and moves on to the next pair. At the last cell it fires the end callbacks and
 * then either finishes at once or waits lingerTime seconds. SetDirectional makes the sprite turn
 * to face each step's direction.
 */
using System.Collections.Generic;
using UnityEngine;

public class FollowContinousTrajectory : FollowTrajectory {
    /// <summary>
    /// These are the angles in degrees for each king-move step. The zero vector is included so that
    /// a one-cell trajectory that starts where it ends still resolves.
    /// </summary>
    static Dictionary<Vector2, int> rotations = new Dictionary<Vector2, int> {
        { Vector2.zero  , 0}, 
        { Vector2.right  , 0}, 
        { new Vector2(1, 1)  , 45}, 
        { Vector2.up     , 90}, 
        { new Vector2(-1, 1) , 135},
        { Vector2.left   , 180},
        { new Vector2(-1, -1), 225},
        { Vector2.down   , 270}, 
        { new Vector2(1, -1) , 315},
    };

    Vector2 currentPos, nextPos;

    /// <summary>
    /// This is the index of the last cell. Reaching it ends the flight.
    /// </summary>
    int stepLimit;

    bool directional;
    Vector2 prevDir;

    float lingerTime;
    bool finished;
    int rotation;

    /// <summary>
    /// The base Init already moved to cell 0 and checked it, so stepIndex is set back to 0. A
    /// one-cell trajectory gets identical endpoints, and its first step completes at once.
    /// </summary>
    public override void Init(Vector2[] trajectory, float time, PassingTargetDelegate onHit, bool penetrating, Level level) {
        base.Init(trajectory, time, onHit, penetrating, level);
        stepIndex = 0;
        if (trajectory.Length == 1) {
            currentPos = nextPos = trajectory[0];
        } else {
            currentPos = trajectory[0];
            nextPos = trajectory[1];
        }
        stepLimit = trajectory.Length - 1;
        lingerTime = 0;
        finished = false;
    }

    /// <summary>
    /// The callback is stored after the base setup and called at once with step 0. It must not be
    /// null here.
    /// </summary>
    public void Init(Vector2[] trajectory, float time, PassingTargetDelegate onHit, UnityEngine.Events.UnityAction<int> onTrajectoryStep, bool penetrating, Level level) {
        Init(trajectory, time, onHit, penetrating, level);
        this.onTrajectoryStep = onTrajectoryStep;
        onTrajectoryStep(stepIndex);
    }

    /// <summary>
    /// The linger time is set after the other Init, because that Init resets lingerTime to 0.
    /// </summary>
    public void Init(Vector2[] trajectory, float time, float lingerTime, PassingTargetDelegate onHit, bool penetrating, Level level) {
        Init(trajectory, time, onHit, penetrating, level);
        this.lingerTime = lingerTime;
    }

    /// <summary>
    /// For a single cell the facing comes from start to that cell. Example: the cells (2,3) and
    /// (3,4) give (1,1), which turns the sprite to 45 degrees. A direction missing from the table
    /// leaves the rotation unchanged.
    /// </summary>
    public void SetDirectional(Vector2 start) {
        directional = true;
        if (trajectory.Length > 1) {
            prevDir = trajectory[1] - trajectory[0];
        } else {
            prevDir = trajectory[0] - start;
        }
        if (rotations.TryGetValue(prevDir, out rotation)) {
            cachedTransform.localEulerAngles = new Vector3(0, 0, rotation);
        }
    }

    void Update() {
        timePile += Time.deltaTime;
        if (finished) {
            if (timePile >= lingerTime) {
                OnFinish();
            }
        } else {
            // Vector3.Lerp clamps its factor to 1, so once a step's time is up the sprite sits
            // exactly on nextPos, and ProcessCell checks that cell.
            cachedTransform.localPosition = Vector3.Lerp(currentPos, nextPos, timePile / timePerStep);
            if (timePile >= timePerStep) {
                // The leftover time is dropped here, not carried over as in FollowTrajectory.
                timePile = 0;
                hit = ProcessCell();
                ++stepIndex;
                // Example: with 4 cells stepLimit is 3, so three moves check cells 1, 2 and 3
                // before the end.
                if (stepIndex >= stepLimit) {
                    // onReachedTheEnd fires only if the last cell checked scored no hit.
                    // reachedTheEnd always fires.
                    if (!hit && onReachedTheEnd != null) {
                        onReachedTheEnd();
                    }
                reachedTheEnd.Invoke(level);
                    // With a linger time the effect stays on the last cell until timePile, which
                    // was reset at this step, reaches lingerTime.
                    if (lingerTime == 0) {
                        OnFinish();
                    } else {
                        finished = true;
                    }
                } else {
                    currentPos = trajectory[stepIndex];
                    nextPos = trajectory[stepIndex + 1];
                    if (directional) {
                        Vector2 dir = nextPos - currentPos;
                        if (dir != prevDir) {
                            prevDir = dir;
                            // Consecutive cells must be one king move apart. Any other difference
                            // is not a key in the table, and the indexer throws.
                            cachedTransform.localEulerAngles = new Vector3(0, 0, rotations[dir]);
                        }
                    }
                    // The sprite is shown only while the cell it is heading to is visible to the
                    // player.
                    spriteRenderer.enabled = level.IsPlayerVisible(nextPos);
                    if (onTrajectoryStep != null) {
                        onTrajectoryStep(stepIndex);
                    }
                }
            }
        }
    }
}
