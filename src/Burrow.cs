/*
 * Places a Hole effect on the caster's tile and initialises it with the caster, hp dice, buff,
 * buff duration and the level. At max level it first raises the hp dice shift and the buff by the
 * caster's ability scaling number.
 */
using UnityEngine;
using WelneTro.Locale;

public class Burrow : GarravexAction
{
    private Dice hp;
    private int buff;
    private int buffDuration;
    private bool scales;

    public Burrow(Dice hp, int buff, int buffDuration, bool scales, float duration)
    {
        this.hp = hp;
        this.buff = buff;
        this.buffDuration = buffDuration;
        this.scales = scales;
        this.duration = duration;
    }

    public override ActionResult OnPerform()
    {
        if(scales)
        {
            int scalingAbilityPoints = actor.characterProgression.AbilityScalingNumber();
            // A new Dice is built from hp before the shift is raised. For example, a scaling
            // number of 2 adds 2 to both the hp shift and the buff.
            hp = new Dice(hp);
            hp.shift += scalingAbilityPoints;
            buff += scalingAbilityPoints;
        }
        Level level = actor.game.level;
        Hole hole = (Hole) EffectIndex.MakeEffect(EffectIndex.HOLE, actor.transform.position);
        hole.Init(actor, hp, buff, buffDuration, level);
        level.AddEffect(hole);
        return Succeed();
    }
}
