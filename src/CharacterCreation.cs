/*
 * Runs a character-selection screen. Start either hides this canvas and stops the music (when
 * Persistence reports no saved yokai info, or gameManager.capturedYokai is 0 or more) or shows the
 * failed-to-load panel when no yokai is unlocked. It then waits for localization before asking the
 * list and game modes to build. Menu buttons go through HandleButton; several actions only store
 * an event code, which Update fires on a later frame. Listeners registered in OnEnable track the
 * selected yokai in gameManager.playerIndex, fade the screen in on reveal, and turn a chosen game
 * mode into a GameMode before either spinning the Roulette or loading the game scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Text;

public class CharacterCreation : MonoBehaviour
{
	public GameObject nameDialogue;
	public InputField nameField;
	public BackKey backButtonBackKey;
	public GameObject failedToLoadData;
	public Roulette roulette;
	public DisablerHat gameMode;
	public BunchOfButtons nameDialogueButtons;

	private GameManager gameManager;
	private Actor actor;
	private bool backButtonPressed;
	private Rewired.Player player;
	private Rewired.Controller activeController;
	/// <summary>
	/// Set by HandleButton and fired by Update. Only the "powers" action assigns savedEvent, so
	/// other codes are fired with whatever dictionary was stored last, or null.
	/// </summary>
	private string savedEventCode;
	private Dictionary<string, object> savedEvent;
	/// <summary>
	/// True for 0.1 seconds after Update fires a stored event.
	/// </summary>
	private bool blocked;

	private void Awake() {
		// GameObject.Find returns null when no object is named "GameManager", and the GetComponent
		// call would then throw, so the scene must contain that object.
		gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
		player = Rewired.ReInput.players.GetPlayer(0);
	}

	private void Start() {
		if (!Persistence.IsYokaiInfoPresent() || gameManager.capturedYokai >= 0) {
			// Style
			var canvasGroup = GetComponent<CanvasGroup>();
			// Alpha 0 hides the screen and disabling raycasts stops clicks; both stay this way
			// until RevealListener runs FadeIn.
			canvasGroup.alpha = 0f;
			canvasGroup.blocksRaycasts = false;
			SoundManager.instance.StopBgm();
			backButtonBackKey.SetInFocus(false);
		} else {
			failedToLoadData.SetActive(!YokaiIndex.AreThereAnyUnlockedYokai());
		}
		// Wait till language data is loaded to update content:
		StartCoroutine(WaitForLanguageToLoad());
	}
	
	IEnumerator WaitForLanguageToLoad() {
		// Polls once per frame until the localization data is ready, so the list is not built with
		// unlocalized text.
		while (!LocalizationManager.instance.GetIsReady()) {
			yield return null;
		}
		EventManager.TriggerEventNoArgs("make list");
		EventManager.TriggerEventNoArgs("update game modes");
	}

	private void Update() {
		// Fires at most one stored event per frame. A request made while blocked is dropped, not
		// queued, because the code is cleared either way. For example, a second press 0.05 seconds
		// after the first is discarded.
		if (savedEventCode != null) {
			if (!blocked) {
				// Debounce
				EventManager.TriggerEvent(savedEventCode, savedEvent);
				StartCoroutine(Block());
			}
			savedEventCode = null;
		}
	}

	IEnumerator Block( ) {
		blocked = true;
		yield return new WaitForSeconds(0.1f);
		blocked = false;
	}
	
	public void HandleButton(string action) {
		switch(action) {
			case "back":
				if (backButtonPressed) {
					// back button can be pressed two times in some circumstances?
					return;
				}
				backButtonPressed = true;
				SceneManager.LoadSceneAsync("TitleMenu");
			break;
			case "next":
				savedEventCode = "show game modes";
			break;
			case "ok":
				var yokai = YokaiIndex.yokai[gameManager.playerIndex];
				string filteredText = Filter(nameField.text);
				// A name that is empty after filtering, including an input made only of '|'
				// characters, falls back to the species name in the form RussianHorror.GetCase
				// returns.
				if (filteredText == string.Empty) {
					filteredText = RussianHorror.GetCase(yokai.yokaiName);
				}
				yokai.givenName = filteredText;
				// Lets YokaiList redraw the name and species labels before the new name is saved.
				EventManager.TriggerEventNoArgs("update yokai info");
				YokaiIndex.SaveYokaiInfo();
			break;
			case "powers":
				// Destroys the previous preview so that at most one Actor from this screen exists
				// at a time.
				if (actor != null) {
					Destroy(actor.gameObject);
					actor = null;
				}
				
				var prefab = YokaiIndex.yokai[gameManager.playerIndex].prefab;
				actor = Instantiate(prefab, null, false).GetComponent<Actor>();
				actor.yokaiIndex = YokaiIndex.GetIndex(prefab);
				// The actor is created inactive and is only handed to the "show powers" listeners
				// through the event dictionary, with points set to 0.
				actor.gameObject.SetActive(false);

				savedEventCode = "show powers";
				savedEvent = new Dictionary<string, object>() {
					{"actor", actor},
					{"points", 0}
				};
			break;
			case "rename":
				savedEventCode = "show name dialogue";
			break;
			case "lore":
				savedEventCode = "show lore";
			break;
			case "focus":
				nameField.Select();
			break;
		}
	}

	private void OnEnable() {
		EventManager.StartListening("yokai info", this.YokaiInfoListener);
		EventManager.StartListeningNoArgs("reveal yokai box", this.RevealListener);
		EventManager.StartListeningOneArg("select game mode", this.GameModeSelectedListener);
		EventManager.StartListening("show name dialogue", this.ShowNameDialogueListener);
		EventManager.StartListening("show game modes", this.ShowGameModesListener);
	}

	private void OnDisable() {
		EventManager.StopListening("yokai info", this.YokaiInfoListener);
		EventManager.StopListeningNoArgs("reveal yokai box", this.RevealListener);
		EventManager.StopListeningOneArg("select game mode", this.GameModeSelectedListener);
		EventManager.StopListening("show name dialogue", this.ShowNameDialogueListener);
		EventManager.StopListening("show game modes", this.ShowGameModesListener);
	}

	private void ShowNameDialogueListener(Dictionary<string, object> dict) {
		var yokai = YokaiIndex.yokai[gameManager.playerIndex];
		// Pre-fills the field with the current given name before the dialogue is toggled.
		nameField.text = yokai.givenName;
		nameDialogue.GetComponent<DisablerHat>().Toggle();
	}

	private void ShowGameModesListener(Dictionary<string, object> dict) {
		if (backButtonPressed) {
			// back button can be pressed two times in some circumstances?
			return;	
		}
		gameMode.Toggle();
	}

	private void YokaiInfoListener(Dictionary<string, object> args) {
		// Expects an int under "index"; YokaiList.ShowInfo sends one on every selection change,
		// which keeps playerIndex in step with the highlighted cell.
		gameManager.playerIndex = (int)args["index"];
	}

	private void RevealListener() {
		StartCoroutine(FadeIn());
		SoundManager.instance.StartBgm();
		failedToLoadData.SetActive(!YokaiIndex.AreThereAnyUnlockedYokai());
	}

	/// <summary>
	/// Maps index 0 to Hunt, 1 to Endless, 2 to Tutorial and 3 to Hunt with easy mode; any other
	/// value leaves gameManager.gameMode unchanged.
	/// </summary>
	private void GameModeSelectedListener(object gameModeIndexObject) {
		var selectedGameModeIndex = (int)gameModeIndexObject;
		if (selectedGameModeIndex == 0) {
			gameManager.gameMode = new GameMode(GameMode.HUNT, YokaiIndex.YokaiForHunt());
		} else if (selectedGameModeIndex == 1) {
			gameManager.gameMode = new GameMode(GameMode.ENDLESS, 0);
		} else if (selectedGameModeIndex == 2) {
			gameManager.gameMode = new GameMode(GameMode.TUTORIAL, 0);
		} else if (selectedGameModeIndex == 3) {
			gameManager.gameMode = new GameMode(GameMode.HUNT, YokaiIndex.YokaiForHunt());
			gameManager.gameMode.easyModeOn = true;
		}

		var isRandomSelection = false;
		if (gameManager.playerIndex == YokaiIndex.RANDOM_YOKAI_ID) {
			// Random
			gameManager.playerIndex = YokaiIndex.RandomYokaiIndex();
			isRandomSelection = true;
		}
		gameManager.playerName = YokaiIndex.yokai[gameManager.playerIndex].givenName;
		// Clears the flag on every yokai before setting it on the chosen one. YokaiList.MakeList
		// uses this to preselect the last played yokai when the list is next built.
		YokaiIndex.ResetPlayedPreviouslyStatus();
		YokaiIndex.yokai[gameManager.playerIndex].playedPreviously = true;
		YokaiIndex.SaveYokaiInfo();

		if (isRandomSelection) {
			// The roulette animates toward the already chosen index and loads "InGameScene" itself
			// when its path ends.
			roulette.Spin(gameManager.playerIndex);
		} else {
			LoadingScreen.LoadLevel("InGameScene");
		}
	}

	private IEnumerator FadeIn() {
		EventManager.TriggerEventNoArgs("make list");
		var canvasGroup = GetComponent<CanvasGroup>();
		// Fifty-one steps raise alpha from 0 to 1 in 0.02 increments. Each step waits at least
		// 0.01 seconds, so the fade takes about half a second or more.
		for (var step = 0; step <= 50; step++) {
			canvasGroup.alpha = step / 50f;
			yield return new WaitForSeconds(0.01f);
		}
		// Clicks and back-key focus come back only once the canvas is fully opaque.
		canvasGroup.blocksRaycasts = true;
		backButtonBackKey.SetInFocus(true);
	}

	private string Filter(string text) {
		// Removes every '|' character, so "a|b" becomes "ab".
		return text.Replace("|", string.Empty);
	}

	private string Validate(string text) { 
		StringBuilder result = new StringBuilder();
		foreach (var character in text) {
			var included = false;
			foreach (var set in Constants.CHARACTERS_ENG) {
				foreach (var item in set) {
					if (character == item) {
						// Valid
						result.Append(character);
						included = true;
						break;
					}
				}
				if (included) {
					break;
				}
			}
			
		}
		return result.ToString();
	}
}
