using UnityEngine;
using System.Collections.Generic;
using WelneTro.Locale;
using WelneTro.Events;

/// <summary>
/// Builds a Sprint action from per-level turns and multipliers, refuses it while the caster cannot
/// move, and fills in description templates.
/// </summary>
public class SprintAnimated : AbilityAction
{
    private const string CLIP_NAME = "Sprint";
    public int[] turns;
    public float[] movementSpeedMultiplier;
    public int[] damageMultiplier;

    public override void Init(params object[] args)
    {
        action = new Sprint(turns[ability.level], movementSpeedMultiplier[ability.level], damageMultiplier[ability.level], FindActionDuration(CLIP_NAME));
    }

    protected override bool OnCanPerform(bool isPlayer, Actor actor)
    {
        // The immobilised message is logged only for the player; other actors are simply refused.
        if(!actor.status.canMove)
        {
            if(isPlayer)
            {
                EventManager.TriggerEvent("log", new Dictionary<string, object> {{"message", LocalizationManager.instance.GetLocalizedValue("ability_unusable_immobilized")}});
            }
            return false;
        }
        return true;
    }

    public override string FillInTheBlanks(string description, int index)
    {
        // With a damage multiplier of 1 or less, only {0}, the speed multiplier, and {1}, the
        // turns, are supplied; above 1 the multiplier is added as {2}.
        if(damageMultiplier[index] > 1)
        {
            return string.Format(description, movementSpeedMultiplier[index], turns[index], damageMultiplier[index]);
        }
        else
        {
            return string.Format(description, movementSpeedMultiplier[index], turns[index]);
        }
    }
}
