/*
 * Turns a nonzero Rewired axis reading from player 0 into one axisValueChanged event, then ignores
 * input until debounce seconds pass or Unblock is called.
 */
using UnityEngine;
using Rewired;
using System.Collections;

public class AbilityLevelSwitch : MonoBehaviour {

	public float debounce;
	[ActionIdProperty(typeof(RewiredConsts.Action))]
	public int selectAction;
	public AxisEvent axisValueChanged;


	private Player player;
	private bool isBlocked;

	void Start() {
		player = ReInput.players.GetPlayer(0);
	}

	void Update() {
		if(isBlocked) {
			return;
		}
		// A negative selectAction turns the switch off.
		if(selectAction >= 0) {
			float inputValue = player.GetAxis(selectAction);
			if(inputValue != 0) {
				axisValueChanged.Invoke(inputValue);
				isBlocked = true;
				StartCoroutine(Debounce());
			}
		}
	}

	public void Unblock() {
		isBlocked = false;
	}

	IEnumerator Debounce() {
		yield return new WaitForSeconds(debounce);
		isBlocked = false;
	}

}

[System.Serializable]
public class AxisEvent : UnityEngine.Events.UnityEvent<float> { }
