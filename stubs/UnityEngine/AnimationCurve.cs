// Stand-in for UnityEngine.AnimationCurve: straight lines between the keys.
using System;

namespace UnityEngine;

[Serializable]
public class AnimationCurve
{
    public Keyframe[] keys;

    public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

    public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd) =>
        new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));

    // Before the first key and after the last, the curve holds that key's value.
    public float Evaluate(float time) {
        if (keys == null || keys.Length == 0) return 0f;
        if (time <= keys[0].time) return keys[0].value;
        for (int i = 1; i < keys.Length; i++) {
            Keyframe a = keys[i - 1], b = keys[i];
            if (time <= b.time) return b.time == a.time ? b.value : a.value + (b.value - a.value) * (time - a.time) / (b.time - a.time);
        }
        return keys[keys.Length - 1].value;
    }
}
