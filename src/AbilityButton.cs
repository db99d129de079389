/*
 * Holds inspector-assigned references to the parts of one ability button.
 */
using UnityEngine;
using UnityEngine.UI;

public class AbilityButton : MonoBehaviour {
	public Button button;
	public LongPress longPress;
	public Image frame;
	public Image icon;
	public Text cooldown;
	public Image hint;
}
