// Stand-in for UnityEngine.AnimationEvent: a function to call at a time in a clip.
namespace UnityEngine;

public sealed class AnimationEvent
{
    public float time { get; set; }
    public string functionName { get; set; }
}
