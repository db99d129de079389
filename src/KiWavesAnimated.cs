/*
 * Builds KiWaves for the current level and runs targeting in MARGIN mode, with the range equal to
 * the wave length. Awake creates the TargetingPart, and Init builds the action and binds it.
 * Selection only checks that a trajectory was supplied, because the waves go in every direction.
 * Confirmation sets the blocking time to the action's duration, which already includes travel.
 */
using System.Collections.Generic;
using UnityEngine;

public class KiWavesAnimated : AbilityAction, TargetingAction
{
    private const string CLIP_NAME = "KannushiKiWave";
    
    public GameObject waveFront;
    /// <summary>
    /// Per-level tables: level 0 reaches 1 cell with -1 to hit and 0.3 s per cell; level 3 reaches
    /// 3 cells with Dice.d13 and 0.1 s per cell.
    /// </summary>
    public int[] waveLengths = new int[] { 1, 2, 3, 3 };
    public Dice[] damage = new Dice[] { Dice.d11, Dice.d11, Dice.d11, Dice.d13 };
    public int[] toHit = new int[] { -1, 0, 1, 1 };
    public float[] timePerCell = new float[]{ 0.3f, 0.15f, 0.1f, 0.1f };
    public float lingerTime = 0.1f;

    protected override void Awake()
    {
        base.Awake();
        targetingPart = new TargetingPart (this, animationTrigger);
    }

    public override void Init(params object[] args)
    {
        action = new KiWaves(waveFront, waveLengths[ability.level], damage[ability.level], toHit[ability.level], 
                             timePerCell[ability.level], lingerTime, FindActionDuration(CLIP_NAME));
        // An optional first argument is cast to int and passed to SetAction.
        if (args != null) {
            targetingPart.SetAction(action, (int)args[0]);
        } else {
            targetingPart.SetAction(action);
        }
    }

    public Dictionary<string, object> CreateTargetingEvent(List<IAction> actions, GameResult gameResult)
    {
        Actor actor = action.actor;
        Level level = actor.game.level;
        Vector3 position = actor.transform.position;
        Dictionary<string, object> targetingEvent = new Dictionary<string, object>
        {
            { "shooter", new Vector2(position.x, position.y) },
            { "los", action.actor.fov },
            { "range", waveLengths[ability.level] },
            { "mode", TargetingMode.Targeting.MARGIN },
            { "level", level },
            { "reflective", false }
        };
        return targetingEvent;
    }

    public bool OnTargetSelected(Dictionary<string, object> args)
    {
        object trajectory = null;
        // Only the presence of a trajectory key matters; its value is not used.
        if (args != null && args.TryGetValue("trajectory", out trajectory))
        {
            return true;
        }
        return false;
    }

    public void OnTargetConfirmed(List<IAction> actions, GameResult gameResult)
    {
        // No per-cell flight time is added, because KiWaves already adds cellTime × waveLength to
        // its duration.
        gameResult.blockingTime = action.duration;
    }

    public override ActionResult Perform(List<IAction> actions, GameResult gameResult)
    {
        return targetingPart.Perform(actions, gameResult);
    }
}
