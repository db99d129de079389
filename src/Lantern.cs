using UnityEngine;

/// <summary>
/// Decor that gives light; Level switches the light on while the lantern is next to the player's view.
/// </summary>
public class Lantern : MonoBehaviour {
	public Renderer pointLight;
}
