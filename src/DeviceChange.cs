using System;
using UnityEngine;

/// <summary>
/// Raises OnResolutionChange with the new screen size whenever the screen's width or height
/// changes.
/// </summary>
public class DeviceChange : MonoBehaviour {
    public static event Action<Vector2> OnResolutionChange;

    private Vector2 resolution;

    void Awake() {
        resolution = new Vector2(Screen.width, Screen.height);
    }

    void Update() {
        if (resolution.x != Screen.width || resolution.y != Screen.height) {
            resolution = new Vector2(Screen.width, Screen.height);
            if (OnResolutionChange != null) {
                OnResolutionChange(resolution);
            }
        }
    }
}
