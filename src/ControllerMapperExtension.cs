/*
 * Opens Rewired's control mapper in the saved language, with the mouse hidden on mobile. On close
 * it toggles the options screen's DisablerHat and refocuses its "Controls" button. Start must run
 * before the event arrives, so that controlMapper is set.
 */
using UnityEngine;
using Rewired;
using Rewired.UI.ControlMapper;
using UnityEngine.EventSystems;

public class ControllerMapperExtension : MonoBehaviour {

	public LanguageData english;
	public LanguageData japanese;
	public LanguageData russian;

	public GameObject focusOnOpen;

	private ControlMapper controlMapper;

	void OnEnable() {
		EventManager.StartListeningNoArgs("show control mapper", new UnityEngine.Events.UnityAction(ShowControlMapper));
	}

	void OnDisable() {
		EventManager.StopListeningNoArgs("show control mapper", new UnityEngine.Events.UnityAction(ShowControlMapper));
	}

	void Start () {
		controlMapper = GetComponent<ControlMapper>();
		controlMapper.ScreenClosedEvent += FocusOnButton;
		controlMapper.ScreenOpenedEvent += SelectMapCategory;
	}

	void ShowControlMapper() {
		// Russian and Japanese get their own data; every other language falls back to English.
		if(Persistence.language == LocalizationManager.RUSSIAN) {
			controlMapper.language = russian;
		}
		else if(Persistence.language == LocalizationManager.JAPANESE) {
			controlMapper.language = japanese;
		}
		else {
			controlMapper.language = english;
		}
		controlMapper.showMouse = !Application.isMobilePlatform;
		controlMapper.Open();
		EventSystem.current.SetSelectedGameObject(focusOnOpen);
	}

	/// <summary>
	/// GameObject.Find only sees active objects, so both named objects must be active here.
	/// </summary>
	void FocusOnButton() {
		GameObject.Find("OptionsScreen").GetComponent<DisablerHat>().Toggle();
		EventSystem.current.SetSelectedGameObject(GameObject.Find("Controls").gameObject);
	}

	void SelectMapCategory() {
		// The right-hand map category goes with a dpad on the right, the left-hand one in every other case.
		controlMapper.SelectMapCategory(Persistence.dpad == (int)Directional.RIGHT ? RewiredConsts.Category.DEFAULT_MAP_DPAD_RIGHT : RewiredConsts.Category.DEFAULT_MAP_DPAD_LEFT);
	}

}
