using UnityEngine;

/// <summary>
/// Base for food effects; AffectActor does nothing unless a subclass overrides it.
/// </summary>
public class FoodEffect : MonoBehaviour
{
    public virtual void AffectActor(Actor actor)
    {

    }
}
