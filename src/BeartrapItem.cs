/*
 * Keeps a disarmed beartrap effect on the tile where this object lies. Being added to a level
 * spawns a beartrap effect at this position, marks it disarmed with its disarmed sprite and
 * registers it with the level. Being removed finds the first beartrap effect on that tile,
 * unregisters it and destroys it. Both handlers do nothing while the component is inactive or
 * disabled.
 */
using UnityEngine;

public class BeartrapItem : MonoBehaviour
{
    public GameObject beartrapEffect;

    private void AddedToLevel(object levelObject)
    {
        if (!isActiveAndEnabled)
        {
            return;
        }
        Level level = (Level)levelObject;
        Beartrap beartrap = (Beartrap)EffectIndex.MakeEffect(beartrapEffect, transform.position);
        // The level comes from the untyped handler argument, which both handlers cast to Level.
        beartrap.Init(null, level);
        beartrap.isDisarmed = true;
        beartrap.GetComponent<SpriteRenderer>().sprite = beartrap.disarmedSprite;
        level.AddEffect(beartrap);
    }

    private void RemovedFromLevel(object levelObject)
    {
        if (!isActiveAndEnabled)
        {
            return;
        }
        Level level = (Level)levelObject;
        EffectPile pile = level.EffectsAt(transform.position);

        if (pile == null)
        {
            return;
        }
        Effect beartrap = null;

        // Only the first effect with the beartrap index is taken, so if a tile holds several, one
        // is removed per call.
        foreach (Effect e in pile.GetEffects())
        {
            if (e.index == EffectIndex.BEARTRAP)
            {
                beartrap = e;
                break;
            }
        }

        if (beartrap == null)
        {
            return;
        }
        level.RemoveEffect(beartrap);
        Destroy(beartrap.gameObject);
    }
}
