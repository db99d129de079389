/*
 * Usable that plays its sound when one is set and then applies the effect of the required Powder
 * component to the actor. The Powder reference is fetched in Start.
 */
using UnityEngine;

[RequireComponent(typeof(Powder))]
public class UsablePowder : Usable
{
    private Powder powder;

    void Start()
    {
        powder = GetComponent<Powder>();
    }

    public override void OnUse(Actor actor)
    {
        if (sound != null)
        {
            EventManager.TriggerEventOneArg("play sfx", sound);
        }
        powder.TakeEffect(actor);
    }
}
