/*
 * Runs one targeting session at a time. A "targeting mode" event switches on the UI and input
 * state, builds the chosen mode object, initialises and draws it. Update then polls player input,
 * and each cursor move or target switch returns the time to wait before reading input again.
 * Confirming or cancelling raises "target selected", with the trajectories or with null, and
 * deactivates everything. MakeTargetMode builds and initialises a mode with no symbols, colors or
 * UI.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;

public class Targeting : MonoBehaviour{
	public GameObject abilityDrawer;
	public GameObject invCapacityText;
	public GameObject groundCapacityText;
	public GameObject directionalPad, targetingPad, nextTargetObject, prevTargetObject, cursorSymbol, trajectorySymbol, trajectoryBlockedSymbol;
	public int vertical, horizontal;
	public Color trajectoryColor, activeSymbolColor;
	public bool isActive;
	/// <summary>
	/// Mode ids read from the event's "mode" key; LineTargeting.Mode reuses the first two.
	/// </summary>
	public const int LINE_AIM = 0;
	public const int DIRECTION_AIM = 1;
	public const int RADIUS_AIM = 2;
	public const int SPOTLIGHT_AIM = 3;
	public const int IN_AREA_AIM = 4;
	/// <summary>
	/// Seconds left before input is read again, set from the values the mode returns.
	/// </summary>
	float timePile;
	GameObject[] children;
	ITargetMode targetMode;
	Rewired.Player player;
	InputNormalizer inputNormalizer;
	Rewired.Controller lastActiveController;
	PointerEventData pointerEventData;

	public Targeting(){}

	void Awake(){
		// Cache children.
		children = new GameObject[transform.childCount];
		for(int i = 0;i < children.Length;i++){
			children[i] = transform.GetChild(i).gameObject;
		}

		// Runs before player is assigned, so the input-state and controller-map part of
		// ToggleActive is skipped on this first call.
		ToggleActive(false);
		player = Rewired.ReInput.players.GetPlayer(0);
		inputNormalizer = new InputNormalizer();
	}

	void Update(){
		if(!isActive){
			// Just in case.
			return;
		}

		float dt = Time.deltaTime;
		// The mode animates every frame, even while input waits.
		targetMode.Update(dt);
		if(timePile > 0f){
			timePile -= Time.deltaTime;
		}
		else{
			// A direction takes priority over buttons, and only the first matching action in this
			// chain runs per frame: north cancels, south and west step through targets, east or
			// confirm accept.
			Vector2 axis = inputNormalizer.GetAxis2d(player, (int)ActionLink.MOVE_HORIZONTAL, (int)ActionLink.MOVE_VERTICAL);
			if(axis != Vector2.zero){
				// The casts truncate, so axis components below 1 in magnitude give no movement.
				timePile = targetMode.MoveCursor((int)axis.x, (int)axis.y);
			}
			else if(player.GetButtonDown((int)ActionLink.MOVE_N)){
				ConfirmTarget(false);
			}
			else if(player.GetButtonDown((int)ActionLink.MOVE_S)){
				timePile = targetMode.NextTarget(1);
			}
			else if(player.GetButtonDown((int)ActionLink.MOVE_W)){
				timePile = targetMode.NextTarget(-1);
			}
			else if(player.GetButtonDown((int)ActionLink.MOVE_E) || player.GetButtonDown((int)ActionLink.CONFIRM)){
				ConfirmTarget(true);
			}
		}
	}

	/// <summary>
	/// Both paths raise the same event; listeners tell a cancel by the null dictionary.
	/// </summary>
	public void ConfirmTarget(bool targetConfirmed){
		if(targetConfirmed){
			string message = "target selected";
			Dictionary<string, object> dict2 = new Dictionary<string, object>();
			dict2.Add("trajectory", targetMode.GetTrajectory());
			dict2.Add("secondary trajectory", targetMode.GetSecondaryTrajectory());
			EventManager.TriggerEvent(message, dict2);
		}
		else{
			// Targeting was canceled.
			EventManager.TriggerEvent("target selected", null);
		}

		// Must run while targetMode is still set, so ToggleActive can clear the mode's symbols
		// before the reference is dropped.
		ToggleActive(false);
		targetMode = null;
	}

	/// <summary>
	/// Touch buttons bypass the timer check but still set the delay for polled input.
	/// </summary>
	public void TouchInput(string actionCode){
		switch(actionCode){
			case "n": timePile = targetMode.MoveCursor(0, 1);break;
			case "e": timePile = targetMode.MoveCursor(1, 0);break;
			case "s": timePile = targetMode.MoveCursor(0, -1);break;
			case "w": timePile = targetMode.MoveCursor(-1, 0);break;
			case "cancel": ConfirmTarget(false);break;
			case "next": timePile = targetMode.NextTarget(1);break;
			case "prev": timePile = targetMode.NextTarget(-1);break;
			case "confirm": ConfirmTarget(true);break;
			default: break;
		}
	}

	void OnEnable(){
		directionalPad.SetActive(true);

		EventManager.StartListening("targeting mode", TargetingModeListener);
		EventManager.StartListeningOneArg("mouse down", MouseInputListener);
	}

	void OnDisable(){
		directionalPad.SetActive(false);

		EventManager.StopListening("targeting mode", TargetingModeListener);
		EventManager.StopListeningOneArg("mouse down", MouseInputListener);
	}

	void TargetingModeListener(Dictionary<string, object> dict){
		ToggleActive(true);

		object targetsObject = null;
		// Next and previous buttons appear only for more than one target; ToggleActive has just
		// hidden them.
		if(dict.TryGetValue("targets", out targetsObject) && ((List<Vector2>)targetsObject).Count > 1){
			nextTargetObject.SetActive(true);
			prevTargetObject.SetActive(true);
		}

		int mode = (int)dict["mode"];
		switch(mode){
			case LINE_AIM : targetMode = new LineTargeting(trajectorySymbol, trajectoryColor, activeSymbolColor, cursorSymbol).SetLimits(horizontal, vertical); break;
			case DIRECTION_AIM : targetMode = new DirectionTargeting(trajectorySymbol); break;
			case RADIUS_AIM : targetMode = new RadiusTargeting(trajectorySymbol); break;
			case SPOTLIGHT_AIM : targetMode = new SpotlightTargeting(trajectorySymbol, cursorSymbol).SetLimits(horizontal, vertical); break;
			case IN_AREA_AIM : targetMode = new InsideArea(trajectorySymbol, cursorSymbol); break;
		}

		targetMode.Init(dict);
		// Radius and in-area modes draw their whole area here; the other modes first draw in the
		// MoveCursor(0, 0) below.
		if(mode == RADIUS_AIM || mode == IN_AREA_AIM){
			targetMode.DrawTrajectory();
		}

		// A zero move checks the starting cursor, draws it where the mode accepts it, and seeds
		// the input delay.
		timePile = targetMode.MoveCursor(0, 0);
	}

	void MouseInputListener(object eventDataObject){
		// Clicks count only while a session is active and InputRuler is in STATE_BLOCKED.
		if(!isActive || InputRuler.instance.state != InputRuler.STATE_BLOCKED){
			return;
		}

		pointerEventData = (PointerEventData)eventDataObject;
		if(pointerEventData.button == PointerEventData.InputButton.Right){
			ConfirmTarget(false);
		}
		else{
			// The click is rounded to the nearest whole world coordinate, which is compared
			// directly with trajectory cells.
			Vector3 worldPosition = Camera.main.ScreenToWorldPoint(pointerEventData.position);
			int x = Mathf.RoundToInt(worldPosition.x);
			int y = Mathf.RoundToInt(worldPosition.y);
			Vector2[] trajectory = targetMode.GetTrajectory();
			foreach(Vector2 position in trajectory){
				if(position.x == x && position.y == y){
					// A click on a cell already in the trajectory confirms, after the current
					// frame ends.
					StartCoroutine(DelayedConfirmTarget());
					return;
				}
			}

			// If mouse position was not over any tile or the tile position was not in the target's
			// trajectory, then move the cursor instead:
			targetMode.MoveCursorToPosition(x, y);
		}
	}

	IEnumerator DelayedConfirmTarget(){
		yield return new WaitForEndOfFrame();
		ConfirmTarget(true);
	}

	/// <summary>
	/// LineTargeting and SpotlightTargeting built here keep a zero-size cursor box, since SetLimits
	/// is not called. For InsideArea, MakeTrajectory then replaces the whole-area trajectory with
	/// the cursor cell.
	/// </summary>
	public static ITargetMode MakeTargetMode(Dictionary<string, object> dict){
		int mode = (int)dict["mode"];
		ITargetMode targetMode = null;
		switch(mode){
			case LINE_AIM : targetMode = new LineTargeting(); break;
			case DIRECTION_AIM : targetMode = new DirectionTargeting(); break;
			case RADIUS_AIM : targetMode = new RadiusTargeting(); break;
			case SPOTLIGHT_AIM : targetMode = new SpotlightTargeting(); break;
			case IN_AREA_AIM : targetMode = new InsideArea(); break;
		}

		targetMode.Init(dict);
		if(mode == IN_AREA_AIM){
			((InsideArea)targetMode).MakeTrajectory();
		}

		return targetMode;
	}

	/// <summary>
	/// Swaps the input rules and shows either the targeting UI or the normal UI. On activation, the
	/// directional pad's listener is interrupted before the pad is hidden.
	/// </summary>
	void ToggleActive(bool active){
		isActive = active;
		if(player != null){
			InputRuler.instance.state = active ? InputRuler.STATE_AIMING : InputRuler.STATE_DEFAULT;
			player.controllers.maps.SetMapsEnabled(!active, (int)ControllerMapEnabler.RuleSet.Targeting);
		}

		for(int i = 0;i < children.Length;i++){
			children[i].SetActive(active);
		}
		targetingPad.SetActive(active);
		abilityDrawer.SetActive(!active);
		invCapacityText.SetActive(!active);
		groundCapacityText.SetActive(!active);
		if(active){
			directionalPad.GetComponent<DirectionalPad>().InterruptListener();
		}
		directionalPad.SetActive(!active);
		// Target-switch buttons always start hidden; TargetingModeListener shows them afterwards
		// when needed.
		nextTargetObject.SetActive(false);
		prevTargetObject.SetActive(false);
		if(targetMode != null){
			targetMode.Clear();
		}
	}
}
