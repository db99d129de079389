/*
 * Moves the actor to position. If another actor stands there, the two swap places. Paths around
 * each changed tile are regenerated, and the player's view is refreshed when the player moved.
 */
using UnityEngine;

public class Translocate : GarravexAction
{
    public Vector2 position;

    public Translocate(float duration)
    {
        this.duration = duration;
    }

    public override ActionResult OnPerform()
    {
        game.level.DirtyUnitVisibility();

        Actor other = game.level.ActorAt(position);
        if (other != null)
        {
            Vector3 old = actor.transform.position;

            // The caster is first parked at the origin so the occupant can move into the caster's
            // old tile before the caster takes the target tile.
            actor.SetPosition(Vector3.zero, false);
            other.SetPosition(old, true);

            game.level.RegeneratePathsAroundPoint(old);
        }

        actor.SetPosition(position, true);
        game.level.RegeneratePathsAroundPoint(position);

        if (actor.brain.IsPlayer())
        {
            game.level.RefreshVisibility(actor.fov);
        }

        return Succeed();
    }
}
