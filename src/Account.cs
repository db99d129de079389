using UnityEngine;


/// <summary>
/// Enumerated types for all cloud save service.
/// </summary>
public class Account : MonoBehaviour {

    /// <summary>
    /// These values are stored in Persistence.cloud_save, so reordering them changes what saved
    /// settings mean.
    /// </summary>
    public enum Type {
        None = 0,
        Email,
        Google,
        GameCenter,
        Steam,
    }

    public Type type;

    /// <summary>
    /// Cast type to string.
    /// </summary>
    public static string TypeToString(Type type) {
        // None and any unlisted value map to an empty string.
        switch (type) {
            case Type.Email: {
                    return "EMAIL";
                }
            case Type.Google: {
                    return "GOOGLE";
                }
            case Type.GameCenter: {
                    return "GAMECENTER";
                }
			case Type.Steam: {
					return "STEAM";
				}
			default: {
                    return string.Empty;
                }
        }
    }
}
