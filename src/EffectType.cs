/// <summary>
/// Kinds of effect, from atmospheric and ground layers to script hooks.
/// </summary>
public enum EffectType {
    ATMOSPHERIC,
    GROUND,
    VEGETATION,
    IN_GROUND,
    SCRIPT_HOOK
}
