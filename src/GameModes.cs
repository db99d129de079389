/*
 * Drives a game mode picker. On the "update game modes" event it sets up the mode toggles, picks a
 * default, and shows that mode's localized title and description. Choosing a toggle updates the
 * text and the OK button, and SelectGameMode broadcasts the chosen index. Modes 0 and 3 can't be
 * confirmed while YokaiIndex.IsHuntPossible is false.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class GameModes : MonoBehaviour
{
	public Text gameModeName;
	public Text gameModeDescription;
	public Transform gameModeBox;
	public GameObject[] gameModeButtons;
	public Button okButton;

	bool[] prevStates;
	int gameModeIndex;
	bool gameModeSelected;

	void OnEnable()
	{
		EventManager.StartListeningNoArgs("update game modes", UpdateGameModes);
	}

	void OnDisable()
	{
		EventManager.StopListeningNoArgs("update game modes", UpdateGameModes);
	}

	void UpdateGameModes()
	{
		ToggleGroup toggleGroup = gameModeBox.GetComponent<ToggleGroup>();
		gameModeIndex = 0;

		// The default is mode 0, or mode 1 when a hunt isn't possible, because mode 0 couldn't be
		// confirmed then.
		if (!YokaiIndex.IsHuntPossible()) gameModeIndex = 1;

		prevStates = new bool[gameModeButtons.Length];
		Toggle[] toggles = new Toggle[gameModeButtons.Length];

		for(int i = 0; i < gameModeButtons.Length; i ++)
		{
			Toggle toggle = gameModeButtons[i].GetComponent<Toggle>();
			toggles[i] = toggle;

			if (i == gameModeIndex)
			{
				toggle.isOn = true;
				prevStates[i] = true;
			}

			toggle.group = toggleGroup;

			// Copies the loop variable so each listener keeps its own index rather than the final
			// value of i.
			int index = i;
			toggle.onValueChanged.AddListener((bool isOn) =>
			{
				if (isOn)
				{
					// prevStates filters repeated on notifications, so the text and the feedback
					// update only when a toggle goes from off to on.
					if (!prevStates[index])
					{
						prevStates[index] = true;
						SelectGameMode(index, true);
					}
				}
				else
				{
					prevStates[index] = false;
				}
			});
		}

		SelectGameMode(gameModeIndex, false);
	}

	public void SelectFirstGameMode()
	{
		EventSystem.current.SetSelectedGameObject(gameModeButtons[gameModeIndex]);
	}

	public void SelectGameMode()
	{
		// gameModeSelected is never reset here, so every call after the first does nothing.
		if (gameModeSelected)
			return;

		gameModeSelected = true;

		EventManager.TriggerEventOneArg("select game mode", gameModeIndex);
	}

	public void ConfirmGameMode()
	{
		// Returning leaves focus where it is, so an unplayable mode can't reach the OK button.
		if (!YokaiIndex.IsHuntPossible())
			if (gameModeIndex == 0 || gameModeIndex == 3) return;

		EventSystem.current.SetSelectedGameObject(okButton.gameObject);
	}

	void SelectGameMode(int index, bool sound)
	{
		gameModeIndex = index;

		if (index == 0)
		{
			gameModeName.text = LocalizationManager.instance.GetLocalizedValue("help_game_modes_yokai_hunt_title");
			gameModeDescription.text = LocalizationManager.instance.GetLocalizedValue("hunt_description");
		}
		else if (index == 1)
		{
			gameModeName.text = LocalizationManager.instance.GetLocalizedValue("help_game_modes_challenge_dungeon_title");
			gameModeDescription.text = LocalizationManager.instance.GetLocalizedValue("endless_description");
		}
		else if (index == 2)
		{
			gameModeName.text = LocalizationManager.instance.GetLocalizedValue("help_game_modes_tutorial_title");
			gameModeDescription.text = LocalizationManager.instance.GetLocalizedValue("tutorial_description");
		}
		else if (index == 3)
		{
			gameModeName.text = LocalizationManager.instance.GetLocalizedValue("help_game_modes_yokai_picnic_title");
			gameModeDescription.text = LocalizationManager.instance.GetLocalizedValue("picnic_description");
		}

		if (!YokaiIndex.IsHuntPossible())
		{
			if (gameModeIndex == 0 || gameModeIndex == 3) okButton.interactable = false;
			else okButton.interactable = true;
		}
		else
		{
			okButton.interactable = true;
		}

		// Calls InvokeStaticFeedback on components of this GameObject; with default options Unity
		// logs an error if none has that method. The initial setup passes false, so only user
		// choices trigger it.
		if(sound) SendMessage("InvokeStaticFeedback");
	}
}
