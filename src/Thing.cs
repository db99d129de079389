using UnityEngine;

/// <summary>
/// Something on the map that can be looked at in the drawers: the base of items, and on its own on
/// stairs, doors and beartraps.
/// </summary>
public class Thing : MonoBehaviour {
	public SpriteRenderer spriteRenderer;
	public string title;
	public string description;
	public string titleKey;
	public string descriptionKey;

	// Items have their own Awake, so this runs for stairs, doors and beartraps only.
	void Awake() {
		spriteRenderer = GetComponent<SpriteRenderer>();
		title = LocalizationManager.instance.GetLocalizedValue(titleKey);
		description = LocalizationManager.instance.GetLocalizedValue(descriptionKey);
	}
}
