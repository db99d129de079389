/*
 * Turns gameplay sound requests into global events: each Sounds value maps to one
 * inspector-assigned clip and is raised through EventManager. Movement is audible only for the
 * player.
 */
using UnityEngine;

public class SoundGenerator : MonoBehaviour {
    
    public AudioClip[] move;
    public AudioClip bump;
    public AudioClip open;
    public AudioClip close;
    public AudioClip attack;
    public AudioClip miss;
    public AudioClip alert;

    public enum Sounds {
        Move,
        Bump,
        Open,
        Close,
        Hit,
        Miss,
        Alert
    }

    Actor actor;

    void Awake() {
        // Requires an Actor on the same GameObject; the Move case reads its brain.
        actor = GetComponent<Actor>();
    }

    public void OnSoundEvent(Sounds sound) {
        switch (sound) {
            case Sounds.Move:
                if (actor.brain.IsPlayer()) {
                    // Passes the whole move array to a separate event name, unlike the single
                    // clips below.
                    EventManager.TriggerEventOneArg("play single sfx", move);
                }
                break;
            case Sounds.Bump:
                EventManager.TriggerEventOneArg("play sfx", bump);
                break;
            case Sounds.Open:
                EventManager.TriggerEventOneArg("play sfx", open);
                break;
            case Sounds.Close:
                EventManager.TriggerEventOneArg("play sfx", close);
                break;
            case Sounds.Hit:
                // Hit plays the clip assigned to the attack field.
                EventManager.TriggerEventOneArg("play sfx", attack);
                break;
            case Sounds.Miss:
                EventManager.TriggerEventOneArg("play sfx", miss);
                break;
            case Sounds.Alert:
                EventManager.TriggerEventOneArg("play sfx", alert);
                break;
        }
    }

    public void OnSoundEvent(AudioClip sfx) {
        EventManager.TriggerEventOneArg("play sfx", sfx);
    }
}
