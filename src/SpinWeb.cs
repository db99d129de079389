/*
 * Lays a line of webs along `trajectory`, replacing any plain or enchanted web on each square with
 * a fresh SpinningWeb. A square holding a FIRE_CLOUD logs a localized destruction message and ends
 * the line. For example, a four-square path with fire on the third square webs only the first two.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpinWeb : GarravexAction
{
    public Vector2[] trajectory;
    private GameObject spinningWeb;
    private int stuckFor;

    public SpinWeb(GameObject spinningWeb,
                    int stuckFor,
                    float duration)
    {
        this.spinningWeb = spinningWeb;
        this.stuckFor = stuckFor;
        this.duration = duration;
    }

    public override ActionResult OnPerform()
    {
        Level level = actor.game.level;

        EffectPile effectPile = null;
        foreach (Vector2 position in trajectory)
        {
            effectPile = level.EffectsAt(position);
            // A square with no effect pile skips the checks but still gets a web below.
            if (effectPile != null)
            {
                if (effectPile.Contains(EffectIndex.FIRE_CLOUD))
                {
                    string eventName = "log";

                    Dictionary<string, object> eventData = new Dictionary<string, object>();
                    eventData.Add("message", LocalizationManager.instance.GetLocalizedValue("thing_destroyed_message"));
                    eventData.Add("_thing", LocalizationManager.instance.GetLocalizedValue("spiderweb_title"));

                    EventManager.TriggerEvent(eventName, eventData);
                    // The break comes before Instantiate, so the fire square and every later
                    // square get no web.
                    break;
                }
                // Both web kinds are removed so the new web replaces whichever one was there.
                effectPile.RemoveEffect(EffectIndex.SPIDERWEB);
                effectPile.RemoveEffect(EffectIndex.ENCHANTED_SPIDERWEB);
            }

            // Each web is created at its square and registered with the level's effects.
            SpinningWeb web = Object.Instantiate(spinningWeb, position, Quaternion.identity).GetComponent<SpinningWeb>();
            web.Init(stuckFor, level);
            level.AddEffect(web);
        }

        return Succeed();
    }
}
