using UnityEngine;
using System.Collections.Generic;
using WelneTro.Locale;
using WelneTro.Events;

/// <summary>
/// Raises a charmed skeleton for each pile of bones or corpse in the caster's field of view.
/// Matching items are gathered first, then each is removed from the level. A skeleton is made at
/// that item's spot, or at the first free space found when the spot is occupied. Skeleton hp and
/// damage come from the action and are raised at max level by the ability scaling number.
/// </summary>
public class DeadPlaythings : GarravexAction
{
    private GameObject skeletonPrefab;
    private int skeletonHp;
    private Dice skeletonDamage;
    private bool scales;

    public DeadPlaythings(GameObject skeletonPrefab, int skeletonHp, Dice skeletonDamage, bool scales, float duration)
    {
        this.skeletonPrefab = skeletonPrefab;
        this.skeletonHp = skeletonHp;
        this.skeletonDamage = skeletonDamage;
        this.scales = scales;
        this.duration = duration;
    }

    public override ActionResult OnPerform()
    {
        if(scales)
        {
            int scalingAbilityPoints = actor.characterProgression.AbilityScalingNumber();
            skeletonHp += scalingAbilityPoints;
            skeletonDamage = new Dice(skeletonDamage);
            skeletonDamage.shift += scalingAbilityPoints;
        }
        Level level = actor.game.level;
        // Items are collected into a separate list before any removal, so the piles are not
        // changed while they are being enumerated.
        List<Item> playThings = new List<Item>();
        foreach(Pile pile in actor.ItemsInFov())
        {
            foreach(Item item in pile.GetItems())
            {
                if(item.itemIndex == ItemIndex.PILE_OF_BONES || item.itemIndex == ItemIndex.CORPSE)
                {
                    playThings.Add(item);
                }
            }
        }
        foreach(Item playThing in playThings)
        {
            Vector3 position = level.RemoveItem(playThing);
            // The item's gameObject is destroyed and a result is logged only when a skeleton was
            // placed.
            if(AnimateSkeleton(position, level))
            {
                GameObject.Destroy(playThing.gameObject);
                EventManager.TriggerEvent("log", new Dictionary<string, object> {{"message", LocalizationManager.instance.GetLocalizedValue("dead_playthings_result")}});
            }
        }
        return Succeed();
    }

    private bool AnimateSkeleton(Vector3 position, Level level)
    {
        Actor occupant = level.ActorAt(position);
        if(occupant != null)
        {
            List<Vector3> positions = PathFinder.FindUnoccupiedSpace(level, actor, position);
            // If an occupied spot has no free space around it, no skeleton is made and false is
            // returned.
            if(positions.Count > 0)
            {
                position = positions[0];
            }
            else
            {
                return false;
            }
        }
        Actor skeleton = YokaiIndex.MakeYokai(skeletonPrefab, position);
        // ChangeMax receives skeletonHp, which already includes the scaling bonus at max level.
        skeleton.stats.hp.ChangeMax(skeletonHp);
        skeleton.stats.damage = skeletonDamage;
        skeleton.InitOnLevel(game, level, position);
        Charmed charm = (Charmed) StatusEffectIndex.MakeStatusEffect(StatusEffectIndex.CHARMED);
        charm.Init(actor, 0);
        skeleton.GetComponent<ActiveEffects>().AddStatusEffect(charm);
        return true;
    }
}
