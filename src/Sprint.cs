using UnityEngine;
using WelneTro.Locale;

/// <summary>
/// Puts a Sprinting status on the caster itself with the given speed multiplier, damage multiplier
/// and turns. Unlike the other abilities here, it has no scaling step.
/// </summary>
public class Sprint : GarravexAction
{
    private int turns;
    private float movementSpeedMultiplier;
    private int damageMultiplier;

    public Sprint(int turns, float movementSpeedMultiplier, int damageMultiplier, float duration)
    {
        this.turns = turns;
        this.movementSpeedMultiplier = movementSpeedMultiplier;
        this.damageMultiplier = damageMultiplier;
        this.duration = duration;
    }

    public override ActionResult OnPerform()
    {
        Sprinting sprintStatus = (Sprinting) StatusEffectIndex.MakeStatusEffect(StatusEffectIndex.SPRINTING);
        sprintStatus.Init(movementSpeedMultiplier, damageMultiplier, turns);
        actor.GetComponent<ActiveEffects>().AddStatusEffect(sprintStatus);
        return Succeed();
    }

    /// <summary>
    /// Overrides Cost to return 0; it is the only action among these that does so.
    /// </summary>
    public override int Cost()
    {
        return 0;
    }
}
