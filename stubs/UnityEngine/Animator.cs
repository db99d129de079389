// Stand-in for UnityEngine.Animator: plays nothing, but records triggers and, when its controller has
// a clip named like the trigger, sends that clip's events to its GameObject at their times. On enable
// it plays the controller's first clip (the entry state), events included.
using System;
using System.Collections.Generic;

namespace UnityEngine;

public sealed class Animator : Behaviour
{
    [NonSerialized] public readonly List<string> triggers = new List<string>();

    public RuntimeAnimatorController runtimeAnimatorController { get; set; }

    public void SetTrigger(string name) {
        triggers.Add(name);
        if (runtimeAnimatorController == null || !isActiveAndEnabled) return;
        foreach (AnimationClip clip in runtimeAnimatorController.animationClips)
            if (clip != null && clip.name == name) Play(clip);
    }

    void OnEnable() {
        if (runtimeAnimatorController != null && runtimeAnimatorController.animationClips.Length > 0)
            Play(runtimeAnimatorController.animationClips[0]);
    }

    void Play(AnimationClip clip) {
        foreach (AnimationEvent e in clip.events) {
            string function = e.functionName;
            Engine.Schedule(this, null, e.time, () => SendMessage(function, SendMessageOptions.DontRequireReceiver));
        }
    }
}
