/*
 * Puts a UI into a cancellable mode when eventCode fires. Entering hides the capacity texts, sends
 * PutOn(false), runs OnEnter and sets the input state to cancelling. The mode ends through Cancel,
 * which also raises "<eventCode> cancelled" and requests an ability update, or through ResetUi,
 * which only restores the UI.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class Cancelling : MonoBehaviour {

	public string eventCode;
	public UnityEvent OnEnter;
	public UnityEvent OnExit;
	public GameObject invCapacityText;
	public GameObject groundCapacityText;

	public bool isActive;
	private Rewired.Player player;
	
	private bool buttonBeenDown;

	void OnEnable() {
		EventManager.StartListeningNoArgs(eventCode, new UnityAction(Listener));
		EventManager.StartListeningOneArg("mouse down", new UnityAction<object>(MouseInputListener));
	}

	void OnDisable() {
		EventManager.StopListeningNoArgs(eventCode, new UnityAction(Listener));
		EventManager.StopListeningOneArg("mouse down", new UnityAction<object>(MouseInputListener));
	}

	public void Listener() {
		isActive = true;
		// Reset so a press from before activation cannot complete a release.
		buttonBeenDown = false;
		EventManager.StartListeningNoArgs("cancel " + eventCode, new UnityAction(Cancel));
		SendMessage("PutOn", false);
		invCapacityText.SetActive(false);
		groundCapacityText.SetActive(false);

		OnEnter.Invoke();
		InputRuler.instance.state = InputRuler.STATE_CANCELLING;
	}

	public void ResetUi() {
		isActive = false;
		EventManager.StopListeningNoArgs("cancel " + eventCode, new UnityAction(Cancel));
		OnExit.Invoke();
		SendMessage("PutOn", true);
		invCapacityText.SetActive(true);
		groundCapacityText.SetActive(true);
		InputRuler.instance.state = InputRuler.STATE_DEFAULT;
	}

	public void Cancel() {
		isActive = false;
		EventManager.StopListeningNoArgs("cancel " + eventCode, new UnityAction(Cancel));
		EventManager.TriggerEventNoArgs(eventCode + " cancelled");
		OnExit.Invoke();
		EventManager.TriggerEventNoArgs("trigger ability update");
		SendMessage("PutOn", true);
		invCapacityText.SetActive(true);
		groundCapacityText.SetActive(true);
		InputRuler.instance.state = InputRuler.STATE_DEFAULT;
	}

	void Start () {
		player = Rewired.ReInput.players.GetPlayer(0);
	}
	
	void Update () {
		if(!isActive) {
			return;
		}

		if(player.GetButtonDown(RewiredConsts.Action.ExitAiming)) {
			buttonBeenDown = true;
		}
		// Cancels on release of ExitAiming, only after its press was seen while active.
		if(buttonBeenDown && player.GetButtonUp(RewiredConsts.Action.ExitAiming)) {
			Cancel();
		}
	}

	void MouseInputListener(object eventDataObject) {
		// Right-click cancels only while active and while the input state is default.
		if(!isActive || InputRuler.instance.state != InputRuler.STATE_DEFAULT) {
			return;
		}
		if(((UnityEngine.EventSystems.PointerEventData)eventDataObject).button == UnityEngine.EventSystems.PointerEventData.InputButton.Right) {
			Cancel();
		}
	}

}
