using UnityEngine;

/// <summary>
/// Scenery on a tile, or an overlay that follows an actor. It is not saved; floors make it again.
/// </summary>
public class Decor : MonoBehaviour {
	public bool traversable = true;
	public bool canShootThrough = true;
	public bool actorStuff;
	public SpriteRenderer spriteRenderer;
	// Position in DecorIndex, -1 if unlisted.
	public int index = -1;

	void Awake() {
		spriteRenderer = GetComponent<SpriteRenderer>();
	}
}
