/*
 * Scales the targeting d-pad and offsets its four buttons from persisted settings, applying both
 * on enable and again whenever the matching change events fire while enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class TargetingDpad : MonoBehaviour {

    public RectTransform buttonUp, buttonDown, buttonLeft, buttonRight;

    public TargetingDpad() {}

    void OnEnable(){
        DpadSizeChanged();
        DpadSpacingChanged();
        EventManager.StartListeningNoArgs("dpad size change", DpadSizeChanged);
        EventManager.StartListeningNoArgs("dpad spacing change", DpadSpacingChanged);
    }

    void OnDisable(){
        EventManager.StopListeningNoArgs("dpad size change", DpadSizeChanged);
        EventManager.StopListeningNoArgs("dpad spacing change", DpadSpacingChanged);
    }

    public void DpadSizeChanged(){
		// Example: a dpad_size of 6 gives 0.7 + 0.3 = 1.0, the unscaled size.
		float scale = 0.7f + Persistence.dpad_size * 0.05f;
		GetComponent<RectTransform>().localScale = new Vector3(scale, scale, 1);
	}

	public void DpadSpacingChanged(){
		// A larger setting brings the buttons closer: a setting of 15 puts up at y -20, down at y
		// 20, left at x 20 and right at x -20.
		float dpad_spacing = 35 - Persistence.dpad_spacing;
		buttonUp.anchoredPosition = new Vector2(0f, 0f - dpad_spacing);
		buttonDown.anchoredPosition = new Vector2(0f, dpad_spacing);
		buttonLeft.anchoredPosition = new Vector2(dpad_spacing, 0f);
		buttonRight.anchoredPosition = new Vector2(0f - dpad_spacing, 0f);
	}
}
