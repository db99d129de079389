/*
 * Moves a sprite along a trajectory in discrete jumps, one cell per timePerStep, and checks each
 * cell for an actor with the onHit delegate. Init jumps to cell 0 and checks it at once. Update
 * carries leftover time over, jumps to the next cell and checks it, and after the last cell it
 * fires onReachedTheEnd and reachedTheEnd before finishing. A non-penetrating trajectory finishes
 * on its first hit. Subclasses reuse the protected state and ProcessCell.
 */
using UnityEngine;

public class FollowTrajectory : Effect {
    public AudioClip sfx;

    /// <summary>
    /// The event is created in Awake, so listeners can only be added after Awake has run.
    /// </summary>
    public EffectEvent reachedTheEnd;

    protected Vector2[] trajectory;
    PassingTargetDelegate onHit;
    protected UnityEngine.Events.UnityAction<int> onTrajectoryStep;
    protected UnityEngine.Events.UnityAction onReachedTheEnd;
    bool penetrating;

    protected float timePerStep;
    protected float timePile;
    protected int stepIndex;
    /// <summary>
    /// This holds only the result of the check on cell 0, made in Init. Update does not store its
    /// own hit results here.
    /// </summary>
    protected bool hit;

    protected Transform cachedTransform;

    ///<summary>
    ///Возвращает true, если на клетке траектории находится искомый объект, об который можно "споткнуться"
    ///</summary>
    public delegate bool PassingTargetDelegate(Actor target, int trajectoryIndex);

    public override void Awake() {
        base.Awake();
        reachedTheEnd = new EffectEvent();
    }

    public virtual void Init(Vector2[] trajectory, float time, PassingTargetDelegate onHit, bool penetrating, Level level) {
        base.Init(null, level);
        this.trajectory = trajectory;
        this.onHit = onHit;
        this.penetrating = penetrating;
        cachedTransform = transform;
        // Example: time 1.0 over 5 cells gives 0.2 seconds per cell.
        timePerStep = time / trajectory.Length;
        timePile = 0;
        stepIndex = -1;
        AdvanceStep();
        hit = ProcessCell();
    }

    public void SetOnReachedTheEnd(UnityEngine.Events.UnityAction onReachedTheEnd) {
        this.onReachedTheEnd = onReachedTheEnd;
    }

    public void SetOnTrajectoryStep(UnityEngine.Events.UnityAction<int> onTrajectoryStep) {
        this.onTrajectoryStep = onTrajectoryStep;
    }

    void Update() {
        timePile += Time.deltaTime;
        if (timePile >= timePerStep) {
            // The time is subtracted rather than reset, so overshoot is carried over. If a frame
            // is long, only one step is still taken per Update.
            timePile -= timePerStep;
            if (AdvanceStep()) {
                ProcessCell();
            } else {
                if (onReachedTheEnd != null) {
                    onReachedTheEnd();
                }
                reachedTheEnd.Invoke(level);
                OnFinish();
            }
        }
    }

    /// <summary>
    /// The sprite is placed only while the index stays inside the array. False means the index has
    /// passed the last cell, and Update treats that as the end.
    /// </summary>
    bool AdvanceStep() {
        stepIndex++;
        if (stepIndex < trajectory.Length) {
            cachedTransform.localPosition = trajectory[stepIndex];
            return true;
        }
        return false;
    }

    /// <summary>
    /// Если onHit возвращает true, завершает траекторию (если не penetrating)
    /// </summary>
    protected bool ProcessCell() {
        // The actor is looked up at the sprite's local position. That position is expected to be
        // in level cell coordinates.
        Actor target = level.ActorAt(cachedTransform.localPosition);
        if (target != null && onHit(target, stepIndex)) {
            if (sfx != null)
                EventManager.TriggerEventOneArg("play sfx", sfx);
            if (!penetrating)
                OnFinish();
            return true;
        }
        return false;
    }

}
