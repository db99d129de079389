/*
 * Turns Lingchi into a one-square directional ability. Init builds the action from per-level
 * arrays, and targeting defaults toward the closest target. Any selected square is accepted, and
 * its position becomes the strike point. After the delayed perform, effects on that same square
 * are destroyed through the EffectDestroyer on this GameObject.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class LingchiAnimated : AbilityAction, TargetingAction
{
    private const string CLIP_NAME = "ThousandCuts";

    public Dice[] damage;
    public int[] count;
    public AudioClip sfx;

    /// <summary>
    /// This is fetched in Awake from the same GameObject and used only in OnDelayedPerform.
    /// </summary>
    private EffectDestroyer effectDestroyer;

    protected override void Awake()
    {
        base.Awake();
        targetingPart = new TargetingPart(this, animationTrigger);
        effectDestroyer = GetComponent<EffectDestroyer>();
    }

    public override void Init(params object[] args)
    {
        // Scaling is enabled only at Ability.MAX_LEVEL.
        action = new Lingchi(damage[ability.level],
                            count[ability.level],
                            sfx,
                            ability.level == Ability.MAX_LEVEL,
                            FindActionDuration(CLIP_NAME));
        if (args != null)
        {
            targetingPart.SetAction(action, (int)args[0]);
        }
        else
        {
            targetingPart.SetAction(action);
        }
    }

    // Gathers list of arguments needed for the event and returns them.
    public Dictionary<string, object> CreateTargetingEvent(List<IAction> actions, GameResult gameResult)
    {
        Actor actor = action.actor;
        Vector3 position = actor.transform.position;
        int x = (int)position.x;
        int y = (int)position.y;

        Dictionary<string, object> targetingEvent = new Dictionary<string, object>();
        targetingEvent.Add("shooter", new Vector2(x, y));
        targetingEvent.Add("dir", targetingPart.DirectionToClosestTarget(actor));
        targetingEvent.Add("range", 1);
        targetingEvent.Add("mode", Targeting.DIRECTION_AIM);
        targetingEvent.Add("level", actor.game.level);

        return targetingEvent;
    }

    // Use result of triggered event locally
    public bool OnTargetSelected(Dictionary<string, object> args)
    {
        object result = null;
        if (args != null && args.TryGetValue("trajectory", out result))
        {
            // placement is the first square; an empty square is still accepted.
            targetingPart.trajectory = (Vector2[])result;
            ((Lingchi)action).placement = targetingPart.trajectory[0];
            return true;
        }
        return false;
    }

    public void OnTargetConfirmed(List<IAction> actions, GameResult gameResult)
    {
        action.actor.OnFacingDirectionChanged(targetingPart.trajectory[0].x - action.actor.transform.position.x);
        gameResult.blockingTime = action.duration;
    }

    public override ActionResult Perform(List<IAction> actions, GameResult gameResult)
    {
        return targetingPart.Perform(actions, gameResult);
    }

    public override void OnDelayedPerform()
    {
        base.OnDelayedPerform();

        // This reads the trajectory set by OnTargetSelected, so a target must have been selected.
        // The Vector2 converts implicitly to a Vector3 with z = 0.
        effectDestroyer.DestroyEffects(new Vector3[] { targetingPart.trajectory[0] },
                                        action.actor.game.level);
    }

    public override string FillInTheBlanks(string description, int index)
    {
        // {0} is the number of cuts and {1} is the damage text.
        return string.Format(description, count[index], damage[index].AsString());
    }
}
