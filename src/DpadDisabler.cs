/*
 * Shows or hides the first child, the pad container, every frame, based on a saved setting and the
 * last-used Rewired controller. When Persistence.dpad_on is 0 the pad stays hidden. Otherwise
 * keyboard (except on Android) and joystick input hide it, and any other controller shows it.
 */
using UnityEngine;
using Rewired;

public class DpadDisabler : MonoBehaviour {

	public bool isDpadDisabled;

    GameObject dpadContainer;
    Controller lastActiveController;

    // Use this for initialization
    void Start () {
        isDpadDisabled = false;
        dpadContainer = transform.GetChild(0).gameObject;
        DetectControllers();
	}
	
	// Update is called once per frame
	void Update () {
		DetectControllers();
	}
	
	private void DetectControllers() {
        if (Persistence.dpad_on == 0)
        {
            // The flag makes the hide happen only once while the setting is off.
            if (!isDpadDisabled)
            {
                dpadContainer.SetActive(false);
                isDpadDisabled = true;
            }
            return;
        }
        lastActiveController = ReInput.controllers.GetLastActiveController();
        // Before any input has been seen, the pad keeps whatever state it already has.
        if(lastActiveController == null) 
        {
            return;
        }

        if ((lastActiveController.type == ControllerType.Keyboard && Application.platform != RuntimePlatform.Android) || lastActiveController.type == ControllerType.Joystick)
        {
            dpadContainer.SetActive(false);
            isDpadDisabled = true;
        }
        else
        {
            dpadContainer.SetActive(true);
            isDpadDisabled = false;
        }
	}
}
