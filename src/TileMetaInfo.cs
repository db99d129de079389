using UnityEngine;

/// <summary>
/// The flags of one map tile, and how it shows: hidden until seen, bright in view, dimmed once
/// remembered.
/// </summary>
public class TileMetaInfo : MonoBehaviour {
	static readonly Color REMEMBERED = new Color(0.5f, 0.5f, 0.5f);

	public bool traversable;
	public bool transparent;
	public bool canShootThrough;
	public bool wall;
	public bool door;
	public bool greenStuff;
	public bool discovered;
	public int cellId;
	public SpriteRenderer spriteRenderer;

	// Kept shown on the minimap even while undiscovered (stairs, with Visibility.stairscience).
	bool minimapVisible;

	void Awake() {
		spriteRenderer = GetComponent<SpriteRenderer>();
		spriteRenderer.enabled = false;
	}

	public void SetVisible(bool inFov) {
		if (inFov) {
			discovered = true;
			spriteRenderer.color = Color.white;
			spriteRenderer.enabled = true;
		} else {
			spriteRenderer.color = REMEMBERED;
			spriteRenderer.enabled = discovered || minimapVisible;
		}
	}

	public void SetDiscovered() {
		discovered = true;
		spriteRenderer.color = REMEMBERED;
		spriteRenderer.enabled = true;
	}

	public void SetMinimapVisibility(bool on) {
		minimapVisible = on;
	}
}
