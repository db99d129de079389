/*
 * Slides a sprite along a trajectory without checking for hits, then plays the optional sound,
 * calls the onFinished callback and finishes. Init places the sprite on the first cell. Each
 * Update lerps between the current pair of cells and moves to the next pair once timePerStep has
 * passed. SetDirectional should be called after Init, because it reads the first pair of cells.
 */
using System.Collections.Generic;
using UnityEngine;

public class FollowToTheEnd : Effect {
    public AudioClip sfx;

    /// <summary>
    /// This table has no zero vector, so repeated or non-adjacent cells can't be looked up in it.
    /// </summary>
    protected Vector2 [] trajectory;
    UnityEngine.Events.UnityAction onFinished;
        
    Vector2 currentPos, nextPos;

    int stepLimit;

    protected float timePerStep;
    protected float timePile;
    protected int stepIndex;

    protected Transform cachedTransform;

    static Dictionary<Vector2, int> rotations = new Dictionary<Vector2, int> {
        { Vector2.right  , 0}, 
        { new Vector2(1, 1)  , 45}, 
        { Vector2.up     , 90}, 
        { new Vector2(-1, 1) , 135},
        { Vector2.left   , 180},
        { new Vector2(-1, -1), 225},
        { Vector2.down   , 270}, 
        { new Vector2(1, -1) , 315},
    };
    bool directional;
    Vector2 prevDir;

    public void Init(Vector2 [] trajectory, float time, UnityEngine.Events.UnityAction onFinished, Level level) {
        base.Init(null, level);
        this.trajectory = trajectory;
        this.onFinished = onFinished;
        // Example: time 0.6 over 4 cells gives 0.15 seconds per step. The flight covers 3 moves,
        // so it takes 0.45 seconds.
        timePerStep = time / trajectory.Length;
        timePile = 0;
        stepIndex = -1;
        cachedTransform = transform;

        // AdvanceStep raises stepIndex from -1 to 0 and puts the sprite on the first cell.
        // stepIndex is then set to 0 again for the lerp loop.
        AdvanceStep();
        stepIndex = 0;
        if (trajectory.Length == 1) {
            currentPos = nextPos = trajectory[0];
        } else {
            currentPos = trajectory[0];
            nextPos = trajectory[1];
        }
        stepLimit = trajectory.Length - 1;
    }

    bool AdvanceStep() {
        stepIndex++;
        if (stepIndex < trajectory.Length) {
            cachedTransform.localPosition = trajectory[stepIndex];
            return true;
        }
        return false;
    }

    void Update() {
        timePile += Time.deltaTime;
        cachedTransform.localPosition = Vector3.Lerp(currentPos, nextPos, timePile / timePerStep);
        if (timePile >= timePerStep) {
            // The leftover time is dropped at every step.
            timePile = 0;
            stepIndex++;
            // The sound plays when there is one, but onFinished is always called, so it must be
            // non-null.
            if (stepIndex >= stepLimit) {
                if (sfx != null) 
                    EventManager.TriggerEventOneArg("play sfx", sfx);
                onFinished();
                OnFinish();
            } else {
                currentPos = trajectory[stepIndex];
                nextPos = trajectory[stepIndex + 1];
                if (directional) {
                    Vector2 dir = nextPos - currentPos;
                    if (dir != prevDir) {
                        prevDir = dir;
                        cachedTransform.localEulerAngles = new Vector3(0, 0, rotations[dir]);
                    }
                }
            }
        }
    }
    public void SetDirectional() {
        directional = true;
        // The facing is taken from the first pair of cells. A one-cell trajectory gets a zero
        // vector, and no rotation is applied.
        prevDir = nextPos - currentPos;
        if (trajectory.Length > 1) {
            cachedTransform.localEulerAngles = new Vector3(0, 0, rotations[prevDir]);
        }
    }
}
