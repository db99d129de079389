using UnityEngine;
using System.Collections.Generic;
using WelneTro.Locale;

/// <summary>
/// Builds a Curse action from per-level magnitude and turns and runs spotlight targeting through a
/// TargetingPart. The cursor opens on the first visible hostile. A selection counts only if an
/// actor stands on the chosen tile, and that tile becomes the action's position.
/// </summary>
public class CurseAnimated : AbilityAction, TargetingAction
{
    private const string CLIP_NAME = "Curse";
    public int[] magnitude;
    public int[] turns;
    /// <summary>
    /// The same list is reused and passed to actor.VisibleHostiles each time targeting starts.
    /// </summary>
    private List<Actor> visibleHostiles;

    protected override void Awake()
    {
        base.Awake();
        // Init also creates targetingPart when it is null, so it ends up set whichever of Awake or
        // Init runs first.
        targetingPart = new TargetingPart(this, animationTrigger);
    }

    public override void Init(params object[] args)
    {
        action = new Curse(magnitude[ability.level], turns[ability.level], ability.level == Ability.MAX_LEVEL, FindActionDuration(CLIP_NAME));
        // ScriptableObjects e componentes de MonoBehaviour não podem ter construtor. Por isso não é possível criar essas variáveis no construtor. Em vez disso, faz-se isso no método Init.
        if(targetingPart == null)
            targetingPart = new TargetingPart(this, animationTrigger);
        if(visibleHostiles == null)
            visibleHostiles = new List<Actor>();
        if(args != null)
        {
            targetingPart.SetAction(action, (int)args[0]);
        }
        else
        {
            targetingPart.SetAction(action);
        }
    }

    public Dictionary<string, object> CreateTargetingEvent(List<IAction> actions, GameResult gameResult)
    {
        Actor actor = action.actor;
        Vector3 position = actor.transform.position;
        actor.VisibleHostiles(visibleHostiles);
        // With no visible hostile, the cursor starts on the caster's own position.
        Vector3 firstTarget = visibleHostiles.Count > 0 ? visibleHostiles[0].transform.position : position;
        return new Dictionary<string, object>{
            {"shooter", position},
            {"cursor", firstTarget},
            {"los", actor.fov},
            {"level", actor.game.level},
            {"mode", Targeting.SPOTLIGHT_AIM}
        };
    }

    public bool OnTargetSelected(Dictionary<string, object> args)
    {
        object trajectory;
        if(args != null && args.TryGetValue("trajectory", out trajectory))
        {
            targetingPart.trajectory = (Vector2[])trajectory;
            if(targetingPart.trajectory.Length > 0)
            {
                Actor actor = action.actor;
                Level level = actor.game.level;
                Vector2 position = targetingPart.trajectory[0];
                // An empty tile is refused here, so Curse.position is only assigned a tile that
                // held an actor when it was selected.
                if(level.ActorAt(position) != null)
                {
                    ((Curse)action).position = position;
                    return true;
                }
            }
        }
        return false;
    }

    public void OnTargetConfirmed(List<IAction> actions, GameResult gameResult)
    {
        action.actor.OnFacingDirectionChanged(targetingPart.trajectory[0].x - action.actor.transform.position.x);
        // Unlike ConjureFire, no flight time is added; blocking lasts only the clip duration.
        gameResult.blockingTime = action.duration;
    }

    public override ActionResult Perform(List<IAction> actions, GameResult gameResult)
    {
        return targetingPart.Perform(actions, gameResult);
    }

    public override string FillInTheBlanks(string description, int index)
    {
        // {0} is the magnitude and {1} the turns for the given level.
        return string.Format(description, magnitude[index], turns[index]);
    }
}
