// Part of the Rewired stand-in: the device the host presses actions on (the start's `press`, the tests).
using System.Collections.Generic;
using UnityEngine;

namespace Rewired;

public static class InputDevice
{
    // Action id -> the value pressed and the frame that reads it.
    static readonly Dictionary<int, (float value, int frame)> presses = new Dictionary<int, (float, int)>();
    static readonly Mouse mouse = new Mouse();
    // The device used last: none until a press (the keyboard) or a click (the mouse).
    internal static Controller lastActive;

    static InputDevice() {
        EngineHost.OnReset += () => { presses.Clear(); lastActive = null; };
    }

    /// A click of the pointer: the mouse becomes the device used last.
    public static void Click() {
        lastActive = mouse;
    }

    /// Called between frames: the next frame reads the action as pressed (GetButtonDown, GetButton, GetAxis = value) and the
    /// frame after as released (GetButtonUp, GetAxisPrev = value).
    public static void Press(int actionId, float value = 1f) {
        presses[actionId] = (value, Time.frameCount);
        lastActive = ReInput.keyboard;
    }

    /// The value pressed for the frame `framesAgo` frames before this one, else 0.
    internal static float Value(int actionId, int framesAgo) =>
        presses.TryGetValue(actionId, out var p) && p.frame + framesAgo == Time.frameCount ? p.value : 0f;
}
