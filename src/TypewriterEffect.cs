/*
 * Plays the clips in order, one per Feedback call, wrapping to the first after the last.
 */
using UnityEngine;

public class TypewriterEffect : MonoBehaviour {

    public AudioFeedback audioFeedback;
    public AudioClip[] clips;
    private int index = 0;

    public void Feedback() {
        audioFeedback.InvokeFeedback(clips[index]);
        index = (index + 1) % clips.Length;
    }
}
