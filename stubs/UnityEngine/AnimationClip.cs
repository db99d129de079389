// Stand-in for UnityEngine.AnimationClip: a named length with events, no frames.
using System.Collections.Generic;

namespace UnityEngine;

public sealed class AnimationClip : Object
{
    readonly List<AnimationEvent> clipEvents = new List<AnimationEvent>();

    public float length { get; set; }
    public AnimationEvent[] events { get => clipEvents.ToArray(); set { clipEvents.Clear(); clipEvents.AddRange(value); } }
    public void AddEvent(AnimationEvent evt) => clipEvents.Add(evt);
}
