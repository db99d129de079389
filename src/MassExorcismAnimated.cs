/*
 * Builds MassExorcism from the per-level tables and runs the push animation coroutine that the
 * action starts. Push slides the target's transform cell by cell, then restores the transform and
 * commits the last cell through SetPosition.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MassExorcismAnimated : AbilityAction
{
    private const string CLIP_NAME = "KannushiPurge";

    /// <summary>
    /// Per-level tables indexed by ability.level; level 3 pushes 3 cells and banishes targets with
    /// up to 7 hit points.
    /// </summary>
    public int[] distance = new int[] { 1, 1, 2, 3 };
    public Dice[] damage = new Dice[] { Dice.d11, Dice.d12, Dice.d13, Dice.d13 };
    public int[] purgeLimit = new int[] { 3, 4, 5, 7 };
    public float pushTime;
    public int pushSteps;

    public override void Init(params object[] args)
    {
        action = new MassExorcism(this, distance[ability.level], damage[ability.level], purgeLimit[ability.level], pushTime, ability.level == Ability.MAX_LEVEL, FindActionDuration(CLIP_NAME));
    }

    public IEnumerator Push(Actor target, Vector2[] path)
    {
        if (path.Length > 0) {
            // Each leg between cells lasts about pushTime, split into pushSteps waits: pushTime
            // 0.2 with 4 steps waits 0.05 s per frame.
            var wait = new WaitForSeconds (pushTime / pushSteps);
            Vector3 initialPosition = target.transform.localPosition;
            for (int step = 1; step < path.Length; step++) {
                Vector3 start = ((Vector3)path [step - 1]);
                Vector3 destination = ((Vector3)path [step]);
                for (int pushStep = 1; pushStep <= pushSteps; pushStep++) {
                    // The fraction reaches 1 on the last frame, so each leg ends exactly on the
                    // next cell; repeated cells at the end of the path show as no movement.
                    target.transform.localPosition = Vector3.Lerp (start, destination, ((float)pushStep) / pushSteps);
                    yield return wait;
                    // Stops if the target is destroyed during a wait.
                    if (target == null)
                        break;
                }
                if (target == null)
                    break;
            }
            if (target != null) {
                // The transform goes back to its starting point before SetPosition places the
                // actor on the final cell.
                target.transform.localPosition = initialPosition;
                target.SetPosition (path [path.Length - 1], true);
            }
        }
    }

    public override string FillInTheBlanks(string description, int index)
    {
        // Placeholders: {0} damage dice text, {1} push distance, {2} purge limit.
        return string.Format(description, damage[index].AsString (), distance[index], purgeLimit[index]);
    }
}
