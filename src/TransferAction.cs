/*
 * Moves the actor between floors using the stairs on its tile. It fails with a log message when
 * there are no stairs, the stairs point the other way or they are destroyed. A negative
 * destination raises the "ascension" event and fails instead of moving. Otherwise it blocks
 * indefinitely and asks the game to change level, and the static Log method reports the arrival
 * once the floor index is known.
 */
using System.Collections.Generic;
using UnityEngine;

public class TransferAction : GarravexAction {
    public int direction;

    public TransferAction(int direction) {
        this.direction = direction;
        duration = 0.5f;
    }

    public override ActionResult OnPerform() {
        Stairs stairs = null;
        if (!game.level.stairsByTile.TryGetValue(new Vec2d(actor.transform.position), out stairs) || 
            direction != stairs.direction || 
            stairs.areDestroyed) {
            string log = "down_nope";
            // A direction of 1 uses the "down" keys, and any other value uses the "up" keys.
            if (direction != 1) {
                log = "up_nope";
            }
            EventManager.TriggerEvent("log", new Dictionary<string, object> { 
                { "message", LocalizationManager.instance.GetLocalizedValue(log) }});
            return Fail();
        }

        if (stairs.destination < 0) {
            EventManager.TriggerEventNoArgs("ascension");
            return Fail();
        }

        // Sets an indefinite block before ChangeLevel runs.
        gameResult.infiniteBlock = true;
        game.ChangeLevel(stairs, direction);

        return Succeed();
    }

    /// <summary>
    /// The destination is zero-based, so the floor shown is destination + 1; a destination of 2 is
    /// logged as "3".
    /// </summary>
    public static void Log(int direction, int destination) {
        string log = "down_ok";
        if (direction != 1) {
            log = "up_ok";
        }

        // We need to log only after floor data loading has finished, because
        // floor index is not known yet at the moment we do a level change
        EventManager.TriggerEvent("log", new Dictionary<string, object> { 
                { "message", LocalizationManager.instance.GetLocalizedValue(log) },
                { "_floor", (destination + 1).ToString() }});
    }
}
