/*
 * Holds the actor in a stance: it becomes an object shown by a decor, gains armour, and regains
 * spirit each turn while below maximum. For the player the stance runs in stationary mode and
 * leaving that mode ends it; UnApply removes the decor, the armour and the subscription.
 */
using System.Collections.Generic;
using UnityEngine;


public class KiStanceEffect : StatusEffect
{
    public GameObject kiStanceKannushi;

    float spiritRegenBonus;
    int acBonus;
    Decor kannushiInstance;

    public void Init(float spiritRegenBonus, int acBonus, int duration)
    {
        Init(null, duration);
        this.spiritRegenBonus = spiritRegenBonus;
        this.acBonus = acBonus;
    }

    public override void Apply(bool restored)
    {
        base.Apply(restored);

        actor.status.isObject = true;

        // The armour bonus is added only on a fresh application; UnApply removes it under the same
        // test.
        if (!restored)
        {
            actor.stats.bonusArmour += acBonus;
        }
        // Only the unit graphics are hidden; the other visibility flags stay as they were.
        actor.visibility.SetVisibility(actor.visibility.visible, false, actor.visibility.unitGraphicsVisible);
        kannushiInstance = actor.AddDecor(kiStanceKannushi);

        if (actor.brain.IsPlayer())
        {
            EventManager.TriggerEventNoArgs("stationary mode");
            EventManager.StartListeningNoArgs("stationary mode cancelled", CancelledListener);
        }
        else
        {
            actor.game.level.DirtyVisibility();
        }
    }

    public override void UnApply(bool restored)
    {
        base.UnApply(restored);

        actor.status.isObject = false;

        if (!restored)
        {
            actor.stats.bonusArmour -= acBonus;
        }
        actor.visibility.SetVisibility(actor.visibility.visible, true, actor.visibility.unitGraphicsVisible);
        actor.game.level.RemoveDecor(kannushiInstance);
        actor.decor = null;
        // actor.decor is cleared before the decor object is destroyed.
        Object.Destroy(kannushiInstance.gameObject);

        if (actor.brain.IsPlayer())
        {
            EventManager.StopListeningNoArgs("stationary mode cancelled", CancelledListener);
            EventManager.TriggerEventNoArgs("cancel stationary mode");
        }
    }

    public override void ProcessTurn()
    {
        // No regen at full sp. The float bonus is truncated, so 1.7 adds 1 per turn;
        // base.ProcessTurn is not called here.
        if (actor.stats.sp.currentValue < actor.stats.sp.maximumValue)
        {
            actor.stats.sp.Change((int) spiritRegenBonus);
        }
    }

    public override void PositionChanged(Vector3 previousPosition)
    {
        // Moves the decor with the actor and marks level visibility for recalculation.
        actor.game.level.MoveDecor(kannushiInstance, previousPosition, transform.position);
        actor.game.level.DirtyVisibility();
    }

    public override void SaveToDictionary(Dictionary<string, object> dictionary)
    {
        base.SaveToDictionary(dictionary);
        dictionary.Add("spiritRegenBonus", spiritRegenBonus);
        dictionary.Add("acBonus", acBonus);
    }

    public override void LoadFromDictionary(Dictionary<string, object> dictionary)
    {
        base.LoadFromDictionary(dictionary);
        // Saved as a float, so it is cast back to float on load.
        spiritRegenBonus = (float) dictionary["spiritRegenBonus"];
        acBonus = (int) dictionary["acBonus"];
    }
}
