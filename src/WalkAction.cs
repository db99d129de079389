/*
 * Moves the actor by one offset. A zero offset becomes a rest, and a tile with another actor on it
 * leads to swapping places with an ally, a melee attack on anyone else, or failure. A closed door
 * on the target tile becomes a door toggle, and otherwise the actor moves there if it can occupy
 * the tile.
 */
using UnityEngine;

public class WalkAction : GarravexAction {
    public Vector3 offset;

    public WalkAction(Vector2 offset) {
        this.offset = offset; 
    }

    public WalkAction(Vector2 offset, float duration) {
        this.offset = offset; 
        this.duration = duration;
    }

    public override int Cost() {
        return actor.stats.movementCost;
    }

    public override ActionResult OnPerform() {
        if (offset == Vector3.zero) {
            // The rest keeps the same duration.
            return Alternate(new RestAction(duration));
        }

        // Facing is updated before any checks, so even a blocked move turns the actor.
        actor.OnFacingDirectionChanged(offset.x);
        Vector3 position = actor.transform.position + offset;
        Vec2d mapPos = new Vec2d(position);
        Actor other = game.level.ActorAt(position);
        bool success = actor.CanOccupy(position);
        if (other != null) {
            // An alliance recorded in either direction of FACTIONS_RELATIONS is enough.
            if (Constants.FACTIONS_RELATIONS[actor.Team, other.Team] == Constants.ALLIANCE || 
                Constants.FACTIONS_RELATIONS[other.Team, actor.Team] == Constants.ALLIANCE) {  
                if (success) {
                    return Alternate(new SwitchPlacesAction(actor, other));
                }
                else if (actor.brain.IsPlayer()) {
                    actor.SendMessage("OnSoundEvent", SoundGenerator.Sounds.Bump, SendMessageOptions.DontRequireReceiver);
                    EventManager.TriggerEventOneArg("side effect", 0.1f);
                }
                return ActionResult.FAILURE;
            }//else enemy, attack him
            else if (actor.status.canMelee) {
                AnimatedAction animation = actor.actionPool.GetAction(ActionPool.ATTACK);
                // The pooled attack action is initialised with the defender's actor index.
                animation.Init(other.actorIndex);
                return Alternate(animation);
            }
            else {
                return ActionResult.FAILURE;
            }
        }//otherwise we check for a closed door.

        // The door is checked only after actors, and toggling it uses this turn without moving the
        // actor.
        if (game.level.doorsByTile.TryGetValue(mapPos, out Door door) && !door.isOpened) {
            return Alternate(new ToggleDoorState(position));
        }

        if (!success) {
            if (actor.brain.IsPlayer()) {
                actor.SendMessage("OnSoundEvent", SoundGenerator.Sounds.Bump, SendMessageOptions.DontRequireReceiver);
                EventManager.TriggerEventOneArg("side effect", 0.1f);
            }
            return ActionResult.FAILURE;//failure
        }

        // Unit visibility is marked dirty before the move, and paths are regenerated around the
        // new position after it.
        game.level.DirtyUnitVisibility();
        actor.SetPosition(position, false);
        game.level.RegeneratePathsAroundPoint(position);

        // The move sound plays only when the player can see the actor.
        if (actor.visibility.playerVisible) {
            actor.SendMessage("OnSoundEvent", SoundGenerator.Sounds.Move, SendMessageOptions.DontRequireReceiver);
        }

        return ActionResult.SUCCESS;
    }
}
