using UnityEngine;
using System.Collections.Generic;
using WelneTro.Locale;
using WelneTro.Events;

/// <summary>
/// Builds a DeadPlaythings action from per-level skeleton hp and damage. It allows the ability only
/// when some pile in view holds bones or a corpse, and it fills in description templates.
/// </summary>
public class DeadPlaythingsAnimated : AbilityAction
{
    private const string CLIP_NAME = "DeadPlaythings";
    public GameObject skeleton;
    public int[] skeletopHp;
    public Dice[] skeletonDamage;

    public override void Init(params object[] args)
    {
        action = new DeadPlaythings(skeleton, skeletopHp[ability.level], skeletonDamage[ability.level], ability.level == Ability.MAX_LEVEL, FindActionDuration(CLIP_NAME));
    }

    protected override bool OnCanPerform(bool isPlayer, Actor actor)
    {
        bool hasPlayThings = false;
        // This checks the same two item kinds that DeadPlaythings raises, so a cast that passes
        // has at least one item to work on; the first match ends the search.
        foreach(Pile pile in actor.ItemsInFov())
        {
            if(pile.Contains(ItemIndex.PILE_OF_BONES) || pile.Contains(ItemIndex.CORPSE))
            {
                hasPlayThings = true;
                break;
            }
        }
        if(!hasPlayThings)
        {
            if(isPlayer)
            {
                EventManager.TriggerEvent("log", new Dictionary<string, object> {{"message", LocalizationManager.instance.GetLocalizedValue("dead_playthings_nothing_to_raise")}});
            }
            return false;
        }
        return true;
    }

    public override string FillInTheBlanks(string description, int index)
    {
        // When hp is zero or less, only {0}, the damage dice text, is supplied to the template.
        if(skeletopHp[index] > 0)
        {
            return string.Format(description, skeletonDamage[index].AsString(), skeletopHp[index]);
        }
        else
        {
            return string.Format(description, skeletonDamage[index].AsString());
        }
    }
}
