using UnityEngine;
using System.Collections.Generic;
using WelneTro.Locale;
using WelneTro.Events;

/// <summary>
/// Attacks the actor at placement, which LifestealAnimated sets, and changes the caster's hp by the
/// damage dealt. At max level the damage dice shift grows by the ability scaling number.
/// </summary>
public class Lifesteal : GarravexAction
{
    public Vector2 placement;
    private Dice damage;
    private AudioClip sfx;
    private bool scales;

    public Lifesteal(Dice damage, AudioClip sfx, bool scales, float duration)
    {
        this.damage = damage;
        this.sfx = sfx;
        this.scales = scales;
        this.duration = duration;
    }

    public override ActionResult OnPerform()
    {
        if(scales)
        {
            damage = new Dice(damage);
            damage.shift += actor.characterProgression.AbilityScalingNumber();
        }
        Level level = actor.game.level;
        Actor target = level.ActorAt(placement);
        if(target != null)
        {
            Attack attack = new Attack(damage.Roll(), actor.stats.ToHit());
            Attack.Info attackInfo = attack.Perform(this, actor, target);

            // Hit and damage are checked separately, so a hit that deals 0 damage still plays the
            // sound but restores nothing.
            if(attackInfo.hit)
            {   // Play the SFX.
                EventManager.TriggerEventOneArg("play sfx", sfx);
            }
            if(attackInfo.damage > 0)
            {
                // The amount equals the damage dealt; for example, a hit for 6 changes the
                // caster's hp by 6.
                actor.stats.hp.Change(attackInfo.damage);
                // The log entry is raised only when the player can see the caster.
                if(actor.visibility.playerVisible)
                {
                    string subject = actor.GetName();
                    string targetName = target.GetName();
                    EventManager.TriggerEvent("log", new Dictionary<string, object> {{"message", LocalizationManager.instance.GetLocalizedValue("lifesteal_result")}, {"_subject", subject}, {"_possActor", targetName}, {"case_possActor", (int)BextLanguage.Case.Accusative}, {"isPlayer", actor.brain.IsPlayer()}});
                }
            }
        }
        return Succeed();
    }
}
