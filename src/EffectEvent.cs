using UnityEngine.Events;

/// <summary>
/// A UnityEvent carrying the Level, raised by an effect that reaches the end of its path.
/// </summary>
[System.Serializable]
public class EffectEvent : UnityEvent<Level> {
}
