/*
 * Base powder effect: adds nutrition to the actor's calories through its Hunger component.
 */
using UnityEngine;

public class Powder : MonoBehaviour
{
    public int nutrition;

    public virtual void TakeEffect(Actor actor)
    {
        Hunger hunger = actor.GetComponent<Hunger>();
        hunger.ModifyCalories(nutrition);
    }
}
