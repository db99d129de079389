using UnityEngine;
using WelneTro.Locale;

/// <summary>
/// Applies a Cursed status with the given magnitude and turns to whatever actor stands at position,
/// which CurseAnimated sets. At max level the magnitude grows by the ability scaling number, but
/// the turns do not.
/// </summary>
public class Curse : GarravexAction
{
    public Vector2 position;
    private int magnitude;
    private int turns;
    private bool scales;

    public Curse(int magnitude, int turns, bool scales, float duration)
    {
        this.magnitude = magnitude;
        this.turns = turns;
        this.scales = scales;
        this.duration = duration;
    }

    public override ActionResult OnPerform()
    {
        if(scales)
        {
            magnitude += actor.characterProgression.AbilityScalingNumber();
        }
        Actor target = game.level.ActorAt(position);
        // If no actor is on the tile by now, the curse does nothing, yet the action still
        // succeeds.
        if(target != null)
        {
            Cursed cursed = (Cursed) StatusEffectIndex.MakeStatusEffect(StatusEffectIndex.CURSED);
            cursed.Init(actor, magnitude, turns);
            target.GetComponent<ActiveEffects>().AddStatusEffect(cursed);
        }
        return Succeed();
    }
}
