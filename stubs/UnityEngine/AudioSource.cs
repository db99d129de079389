// Stand-in for UnityEngine.AudioSource: no sound; isPlaying is true from Play until Stop.
namespace UnityEngine;

public sealed class AudioSource : Behaviour
{
    [System.NonSerialized] bool playing;

    public AudioClip clip { get; set; }
    public bool isPlaying => playing;

    public void Play() => playing = true;
    public void Stop() => playing = false;
    public void PlayOneShot(AudioClip clip) { }
    public void PlayOneShot(AudioClip clip, float volumeScale) { }
}
