using UnityEngine;
using System.Collections.Generic;
using WelneTro.Locale;
using WelneTro.Events;

/// <summary>
/// Turns the per-level hp, buff and buffDuration arrays into a Burrow action for the current
/// ability level. It refuses to burrow on stairs or where something is already in the ground, and
/// it fills in description templates.
/// </summary>
public class BurrowAnimated : AbilityAction
{
    private const string CLIP_NAME = "Burrow";
    public Dice[] hp;
    public int[] buff;
    public int[] buffDuration;

    public override void Init(params object[] args)
    {
        // Each array is read at ability.level, so every array needs an entry for every level;
        // scaling is switched on only at Ability.MAX_LEVEL.
        action = new Burrow(hp[ability.level], buff[ability.level], buffDuration[ability.level], ability.level == Ability.MAX_LEVEL, FindActionDuration(CLIP_NAME));
    }

    protected override bool OnCanPerform(bool isPlayer, Actor actor)
    {
        Level level = actor.game.level;
        if(level.stairsByTile.ContainsKey(new Vec2d(actor.transform.position)))
        {
            if(isPlayer)
            {
                EventManager.TriggerEvent("log", new Dictionary<string, object> {{"message", LocalizationManager.instance.GetLocalizedValue("cannot_burrow")}});
            }
            return false;
        }
        EffectPile effectPile = level.EffectsAt(actor.transform.position);
        // The null check covers tiles with no effects at all. Only an IN_GROUND effect blocks the
        // burrow, and as with stairs, the message is logged only for the player.
        if(effectPile != null && effectPile.ContainsType(EffectType.IN_GROUND))
        {
            if(isPlayer)
            {
                EventManager.TriggerEvent("log", new Dictionary<string, object> {{"message", LocalizationManager.instance.GetLocalizedValue("cannot_burrow")}});
            }
            return false;
        }
        return true;
    }

    public override string FillInTheBlanks(string description, int index)
    {
        // With a buff of zero or less, only {0}, the hp dice, is supplied, so that level's
        // template must not use {1} or {2}.
        if(buff[index] > 0)
        {
            return string.Format(description, hp[index].AsString(), buff[index], buffDuration[index]);
        }
        else
        {
            return string.Format(description, hp[index].AsString());
        }
    }
}
