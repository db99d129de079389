/*
 * Forwards a given clip, or the preset static clip, to the "play sfx" event.
 */
using UnityEngine;

public class AudioFeedback : MonoBehaviour {

	public AudioClip staticSfx;

	public void InvokeFeedback(AudioClip sfx) {
		EventManager.TriggerEventOneArg("play sfx", sfx);
	}

	public void InvokeStaticFeedback() {
		EventManager.TriggerEventOneArg("play sfx", staticSfx);
	}

}
