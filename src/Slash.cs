using UnityEngine;
using WelneTro.Locale;
using WelneTro.Events;

/// <summary>
/// Attacks the actor at placement, set by SlashAnimated, and leaves it Bleeding when damage gets
/// through. At max level the ability scaling number raises the damage shift and the bleeding turns,
/// but not the hp losses.
/// </summary>
public class Slash : GarravexAction
{
    public Vector2 placement;
    public Dice damage;
    public int hpLossOnTurn;
    public int hpLossOnMovement;
    public int turns;
    private AudioClip sfx;
    private bool scales;
    
    public Slash(Dice damage, int hpLossOnTurn, int hpLossOnMovement, int turns, AudioClip sfx, bool scales, float duration)
    {
        this.damage = damage;
        this.hpLossOnTurn = hpLossOnTurn;
        this.hpLossOnMovement = hpLossOnMovement;
        this.turns = turns;
        this.sfx = sfx;
        this.scales = scales;
        this.duration = duration;
    }

    public override ActionResult OnPerform()
    {
        if(scales)
        {
            int scalingAbilityPoints = actor.characterProgression.AbilityScalingNumber();
            damage = new Dice(damage);
            damage.shift += scalingAbilityPoints;
            turns += scalingAbilityPoints;
        }
        Level level = actor.game.level;
        Actor target = level.ActorAt(placement);
        if(target != null)
        {
            Attack attack = new Attack(damage.Roll(), actor.stats.ToHit());
            Attack.Info attackInfo = attack.Perform(this, actor, target);

            // The sound plays on any hit, while bleeding needs damage above 0, so a hit for 0
            // plays the sound without causing bleeding.
            if(attackInfo.hit)
            {   // Play the SFX.
                EventManager.TriggerEventOneArg("play sfx", sfx);
            }
            if(attackInfo.damage > 0)
            {
                Bleeding bleedingEffect = (Bleeding) StatusEffectIndex.MakeStatusEffect(StatusEffectIndex.BLEEDING);
                // Bleeding takes the caster, the hp lost per turn, the hp lost per move and the
                // turn count; for example, a scaling number of 2 turns 3 turns into 5.
                bleedingEffect.Init(actor, hpLossOnTurn, hpLossOnMovement, turns);
                target.GetComponent<ActiveEffects>().AddStatusEffect(bleedingEffect);
            }
        }
        return Succeed();
    }
}
