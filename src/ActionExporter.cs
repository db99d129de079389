using UnityEngine;

/// <summary>
/// Converts unity actions into Garravex actions
/// </summary>
public interface ActionExporter {
	/// <summary>
	/// Turns a grid position and an extension value into a GarravexAction.
	/// </summary>
	GarravexAction ExportAction(Vector2 position, int extension);
}
