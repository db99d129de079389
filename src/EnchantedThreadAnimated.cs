/*
 * Exposes EnchantedThread as a targeted ability. Init builds the action from per-level arrays and
 * registers it with a TargetingPart. Targeting aims one square, initially toward a nearby spider
 * web. OnTargetSelected accepts the choice only if that square holds a plain web, and then copies
 * the web's position and stuckFor into the action. OnTargetConfirmed turns the actor and blocks
 * input for the action's duration, and Perform delegates to TargetingPart.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class EnchantedThreadAnimated : AbilityAction, TargetingAction
{
    /// <summary>
    /// The length of this animation clip becomes the action's duration via FindActionDuration.
    /// </summary>
    private const string CLIP_NAME = "PoisonNets";

    public GameObject webEnchantingEffect;
    /// <summary>
    /// Indexed by ability level; the value is added as `extension` to the counts borrowed from
    /// poison kiss and charm.
    /// </summary>
    public int[] bonusCount;
    public int[] durability;

    protected override void Awake()
    {
        base.Awake();
        // targetingPart is created here, so Init, which calls SetAction on it, must run after
        // Awake.
        targetingPart = new TargetingPart(this, animationTrigger);
    }

    public override void Init(params object[] args)
    {
        action = new EnchantedThread(webEnchantingEffect,
                                    bonusCount[ability.level],
                                    durability[ability.level],
                                    FindActionDuration(CLIP_NAME));
        if (args != null)
        {
            // When present, args[0] must be a boxed int, or the cast throws.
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
        // The cast truncates toward zero to get tile coordinates, so 3.7 becomes 3.
        int x = (int)position.x;
        int y = (int)position.y;

        // The initial aim points toward a spider web rather than toward an enemy.
        Vector3 shootingDirection = targetingPart.InDirectionOfAnEffect(actor, EffectIndex.SPIDERWEB);

        Dictionary<string, object> targetingEvent = new Dictionary<string, object>();
        targetingEvent.Add("shooter", new Vector2(x, y));
        targetingEvent.Add("dir", shootingDirection);
        // Range 1 limits the aim to the adjacent square.
        targetingEvent.Add("range", 1);
        targetingEvent.Add("mode", Targeting.DIRECTION_AIM);
        targetingEvent.Add("level", actor.game.level);

        return targetingEvent;
    }

    public bool OnTargetSelected(Dictionary<string, object> args)
    {
        object result = null;
        if (args != null && args.TryGetValue("trajectory", out result))
        {
            targetingPart.trajectory = (Vector2[])result;
            // Only the first trajectory square, the adjacent tile, is examined.
            Vector2 position = targetingPart.trajectory[0];
            EffectPile effectPile = action.actor.game.level.EffectsAt(position);
            if (effectPile != null)
            {
                foreach (Effect effect in effectPile.GetEffects())
                {
                    // Only plain SPIDERWEB effects match. A tile that holds only an enchanted web
                    // is rejected.
                    if (effect.index == EffectIndex.SPIDERWEB)
                    {
                        ((EnchantedThread)action).position = position;
                        ((EnchantedThread)action).stuckFor = ((SpiderWeb)effect).stuckFor;
                        // The web's own stuckFor was just copied into the action, so the enchanted
                        // web keeps the original web's hold time.
                        return true;
                    }
                }
            }
        }

        return false;
    }

    public void OnTargetConfirmed(List<IAction> actions, GameResult gameResult)
    {
        // The sign of the x difference selects facing: negative when the target square lies left
        // of the actor.
        action.actor.OnFacingDirectionChanged(targetingPart.trajectory[0].x - action.actor.transform.position.x);
        gameResult.blockingTime = action.duration;
    }

    public override ActionResult Perform(List<IAction> actions, GameResult gameResult)
    {
        return targetingPart.Perform(actions, gameResult);
    }

    public override string FillInTheBlanks(string description, int index)
    {
        // The description has two placeholders only when there is a bonus. For example, durability
        // 4 and bonus 2 fill {0} = 4 and {1} = 2.
        if (bonusCount[index] > 0) {
            return string.Format(description, durability[index], bonusCount[index]);
        }
        return string.Format(description, durability[index]);
    }
}
