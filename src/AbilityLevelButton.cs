/*
 * Colours one level marker as empty, filled or selected, and reports its level through onClicked
 * when clicked. It plays a static sound only when the marker is not already showing the selected
 * colour.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class AbilityLevelButton : MonoBehaviour {

	public int level;
	public Color selectedColor;
	public Color filledColor;
	public Color emptyColor;

	public LevelSelectedEvent onClicked;

	private bool isEmpty;
	private Image image;

	[System.Serializable]
	public class LevelSelectedEvent : UnityEvent<int> { }

	void Awake() {
		if(image == null) {
			image = GetComponent<Image>();
		}
	}

	/// <summary>
	/// Fetches the Image lazily because this may run before Awake.
	/// </summary>
	public void SetEmpty(bool empty) {
		if(image == null) {
			image = GetComponent<Image>();
		}
		this.isEmpty = empty;
		image.color = empty? emptyColor : filledColor;
	}

	public void SetSelected(bool selected) {
		if(selected) {
			image.color = selectedColor;
		}
		else {
			image.color = isEmpty? emptyColor : filledColor;
		}
	}

	public void ProcessClick() {
		// "Selected" is judged by comparing the current colour, so selectedColor must differ from
		// the other two colours.
		if(image.color != selectedColor) {
			SendMessage("InvokeStaticFeedback");
		}
		onClicked.Invoke(level);
	}

}
