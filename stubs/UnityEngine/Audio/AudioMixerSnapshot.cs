// Stand-in for UnityEngine.Audio.AudioMixerSnapshot: transitions do nothing.
namespace UnityEngine.Audio;

public sealed class AudioMixerSnapshot : Object
{
    public void TransitionTo(float timeToReach) { }
}
