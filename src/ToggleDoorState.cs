using UnityEngine;

public class ToggleDoorState : GarravexAction {
    private Vector3 position;

    public ToggleDoorState(Vector3 position) {
        this.position = position;
    }

    public override ActionResult OnPerform() {
        Level level = game.level;
        Door door = null;
        Vec2d doorPos = new Vec2d(position);
        if (!level.doorsByTile.TryGetValue(doorPos, out door)) {
            return Fail();
        }

        // Closing fails on an occupied tile, and the tile's transparency, traversability and line
        // of fire always follow the door's state.
        if (door.isOpened) {
            //Closing a door that has something on it is not allowed for three different reasons
            //1. (fairness) The player should not be able to close a door and care a monster back with him.
            //2. (gameplay) If we allow the player to close doors being on them, then when he opens them again, there is no specific reason to step on the door    
            //3. (programmer convenience) Allowing to close doors that has something on them causes collision checks nuances.
            if (level.ActorAt(position) != null || level.ItemsAt(position) != null || level.EffectsAt(position) != null || level.decorByTile.ContainsKey(doorPos)) { 
                EventManager.TriggerEvent("log", new System.Collections.Generic.Dictionary<string, object> { 
                                           { "message", LocalizationManager.instance.GetLocalizedValue("cannot_close_door") }});
                return Fail();
            }
            door.isOpened = false;
            door.GetComponent<SpriteRenderer>().sprite = door.closedState;
            TileMetaInfo tileMeta = level.mapLayer[(int)position.y, (int)position.x];
            tileMeta.transparent = false;
            tileMeta.traversable = false;
            tileMeta.canShootThrough = false;
        }
        else {
            door.isOpened = true;
            door.GetComponent<SpriteRenderer>().sprite = door.openedState;
            TileMetaInfo tileMeta = level.mapLayer[(int)position.y, (int)position.x];
            tileMeta.transparent = true;
            tileMeta.traversable = true;
            tileMeta.canShootThrough = true;
        }

        // Logging and sound only happen when the door is in the player's field of view.
        if (actor.game.playerMonster.fov.InFov(door.transform.position)) {
            // Visibility is refreshed right away for a visible door so the player's view updates
            // before the log appears.
            level.DirtyVisibility();
            level.RefreshVisibility(actor.game.playerMonster.fov);
            string subject = actor.GetName();
            if (!actor.visibility.playerVisible && !actor.brain.IsPlayer()) {
                subject = LocalizationManager.instance.GetLocalizedValue("invisible_actor_name");
            }
            string messageKey = "close_door";
            if (door.isOpened) {
                messageKey = "open_door";      
            }
            EventManager.TriggerEvent("log", new System.Collections.Generic.Dictionary<string, object> { 
                    { "message", LocalizationManager.instance.GetLocalizedValue(messageKey) },
                    { "_subject", subject },
                    { "isPlayer", actor.brain.IsPlayer() }
                });
            actor.SendMessage("OnSoundEvent", door.isOpened ? SoundGenerator.Sounds.Open : SoundGenerator.Sounds.Close, SendMessageOptions.DontRequireReceiver);
        }
        level.DirtyVisibility();
        // Door changes alter walkable tiles, so paths near the door are rebuilt in both cases.
        level.RegeneratePathsAroundPoint(position);
        EventManager.TriggerEventNoArgs("interactions update");
        EventManager.TriggerEventNoArgs("reset focus");
        return Succeed();
    }
}
