/*
 * Makes ice slide an actor onward. When the occupant's last move was a normal step,
 * EffectSomething pushes them further in the same direction through Slip, then refreshes
 * visibility if the slide changed whether the player sees them, and applies the effects at the
 * landing cell.
 */
using UnityEngine;

public class Ice : Effect {
    EffectPile effects;

    public Ice() {
    }

    protected override void EffectSomething() {
        Actor occupant = level.ActorAt(transform.position);
        // A previousPosition of Vector3.zero is taken to mean there is no earlier position, so
        // nothing slides.
        if (occupant == null || occupant.previousPosition == Vector3.zero || !occupant.status.canMove) {
            return;
        }
        Vector3 prevOccupantPosition = occupant.previousPosition;
        Vector3 occupantPosition = occupant.transform.position;
        float distanceTravelled = Vector3.Distance(prevOccupantPosition, occupantPosition);
        // A diagonal step covers about 1.41, so it still slides. Any jump of 2 or more is skipped.
        if (distanceTravelled >= 2f) {
            // телепорт
            return;
        }
        Vector3 diff = occupantPosition - prevOccupantPosition;
        Vector3 nextPosition = Slip(occupant, occupantPosition, diff);
        if (nextPosition != occupantPosition) {
            occupant.SetPosition(nextPosition, true);
            bool couldBeSeenBeforeSliding = occupant.game.SeenByThePlayer(nextPosition);
            bool canBeSeenAfterSliding = occupant.visibility.playerVisible;
            // бесплатное открытие карты
            if (couldBeSeenBeforeSliding && !canBeSeenAfterSliding || !couldBeSeenBeforeSliding && canBeSeenAfterSliding) {
                occupant.game.level.DirtyUnitVisibility();
                occupant.game.level.RefreshVisibility(occupant.game.playerMonster.fov);
            }
            // The landing cell's effects are applied straight away, and this effect's index is
            // passed along.
            occupant.game.level.ApplyEffects(occupant, index);
        }
    }

    /// <summary>
    /// Example: an actor steps right onto ice at (5,5), (6,5) is also ice and (7,5) is open floor.
    /// Slip moves on to (6,5), finds ice, calls itself again and returns (7,5).
    /// </summary>
    Vector3 Slip(Actor actor, Vector3 currentPosition, Vector3 diff) {
        effects = level.EffectsAt(currentPosition);
        // The slide stops on a cell that holds items or any effect besides this one.
        if (level.ItemsAt(currentPosition) != null || effects.EffectCount() > 1) {
            return currentPosition;
        }
        Vector3 proposedPosition = currentPosition + diff;
        // The slide also stops before a blocked cell or one that holds an actor. Either way the
        // actor stays put.
        if (level.ActorAt(proposedPosition) != null || !actor.CanOccupy(proposedPosition)) {
            return currentPosition;
        }
        EffectPile proposedEffects = level.EffectsAt(proposedPosition);
        // Another cell of the same ice, matched by this effect's index, makes the slide continue
        // from that cell.
        if (proposedEffects != null && proposedEffects.Contains(index)) {
            return Slip(actor, proposedPosition, diff);
        }
        return proposedPosition;
    }
}
