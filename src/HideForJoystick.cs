/*
 * Each frame, disables element while the most recently used controller is a joystick and enables
 * it otherwise. If no controller has been used yet, player 0's first joystick, or else its
 * keyboard, stands in.
 */
using UnityEngine;
using UnityEngine.UI;

public class HideForJoystick : MonoBehaviour
{
	public MonoBehaviour element;

	// Rewired
	Rewired.Player player;
	Rewired.Controller activeController;

	// Use this for initialization
	void Start ()
	{
		player = Rewired.ReInput.players.GetPlayer(0);
	}
	
	// Update is called once per frame
	void Update ()
	{
		activeController = Rewired.ReInput.controllers.GetLastActiveController ();

		if (activeController == null)
		{
			if (player.controllers.joystickCount > 0)
			{
				activeController = player.controllers.Joysticks [0];
			}
			else
			{
				activeController = player.controllers.Keyboard;
			}
		}

		if (activeController.type == Rewired.ControllerType.Joystick)
		{
			element.enabled = false;
		}
		else
		{
			element.enabled = true;
		}
	}
}
