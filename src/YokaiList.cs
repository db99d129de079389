/*
 * Builds the yokai selection grid from YokaiIndex.yokai and shows details for the highlighted
 * entry. Playable entries reuse this object's child cells in order. Non-playable ones get hidden
 * new instances, so buttonImages and buttonAnimators are indexed by yokai index. Clicking or
 * selecting a cell calls ShowInfo, which broadcasts "yokai info" to CharacterCreation and Lore and
 * restyles every cell. Roulette reads buttonImages directly.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class YokaiList : MonoBehaviour
{
	public GameObject listItem;
	public Text yokaiName;
	public Text yokaiSpecies;
	public Text description;
	public int entriesPerRaw;
	public int margin;
	public Color inactiveColour;
	public Color activeColour;
	public Material lockedMaterial;
	public Color lockedColor;
	public Button powersButton;
	public Button loreButton;
	public Button renameButton;
	public Button nxPowersButton;
	public Button nxLoreButton;
	public Button nxRenameButton;
	public Button selectButton;
	public BackKey backButton;
	public string lockedText;
	public LastInputPoller lastInputPoller;

	/// <summary>
	/// One image per yokai, in YokaiIndex.yokai order; Roulette uses these to animate its spin.
	/// </summary>
	public List<Image> buttonImages;
	private List<Animator> buttonAnimators;
	/// <summary>
	/// Index last passed to ShowInfo; setting it to -1 forces the next call to redraw.
	/// </summary>
	private int currentYokaiIndex;

	private void OnEnable() {
		EventManager.StartListeningNoArgs("make list", this.MakeList);
		EventManager.StartListeningNoArgs("update yokai info", this.UpdateInfo);
	}

	private void OnDisable() {
		EventManager.StopListeningNoArgs("make list", this.MakeList);
		EventManager.StopListeningNoArgs("update yokai info", this.UpdateInfo);
	}

	public void ChangeFocus() {
		// Reads YokaiIndex.yokai at currentYokaiIndex, so a yokai must already have been shown.
		if (YokaiIndex.yokai[currentYokaiIndex].state == YokaiEntry.State.Unlocked) {
			// Don't change focus if yokai is still locked
			lastInputPoller.Push();
			EventSystem.current.SetSelectedGameObject(selectButton.gameObject);
			backButton.SetInFocus(true);
		}
	}

	// This listener writes and reads YokaiIndex.yokai
	private void MakeList() {
		var yokaiCount = YokaiIndex.yokai.Length;
		buttonImages = new List<Image>();
		buttonAnimators = new List<Animator>();
		
		// Find previously played yokai and, if not present, find first unlocked yokai
		var currentIndex = -1;
		// Counts the playable entries before the last played one, which equals that entry's child
		// cell index. For example, if playable entries 0, 1 and 2 exist and 2 was played last, the
		// count is 2 and child 2 gets selected.
		var playableCounter = 0; // Count playable yokai for focus detection.
		for (var i = 0; i < yokaiCount; i++) {
			var yokai = YokaiIndex.yokai[i];
			if (yokai.playable) {
				if (yokai.playedPreviously && yokai.state == YokaiEntry.State.Unlocked) {
					currentIndex = i;
					break;
				}
				playableCounter++;
			}
		}
		
		// Child cell index; it advances only for playable entries.
		var counter = 0; // We have an extra case that Yokai and cells don't match
		for(var i = 0; i < yokaiCount; i++) {
			GameObject entryObject;
			var yokaiEntry = YokaiIndex.yokai[i];
			if (yokaiEntry.playable) {
				entryObject = transform.GetChild(counter).gameObject;
			} else {
				// Non-playable entries get an unparented, inactive copy so that indexes still line
				// up with the yokai array.
				entryObject = Instantiate(listItem, Vector3.zero, Quaternion.identity);
				entryObject.SetActive(false); // Optimization
			}
			var buttonImage = entryObject.GetComponent<Image>();
			buttonImage.sprite = yokaiEntry.icon;
			buttonImages.Add(buttonImage);
			// A copy of the loop variable, so each listener captures its own index and not the
			// final value of i.
			var unlockableI = i;
			entryObject.GetComponent<Button>().onClick.AddListener(() => ShowInfo(unlockableI));
			var trigger = entryObject.GetComponent<EventTrigger>();
            var entry = new EventTrigger.Entry() { eventID = EventTriggerType.Select };
            // Keyboard or controller selection also shows info. It resets the input stack to this
            // cell and takes focus off the back button.
            entry.callback.AddListener((eventData) => {
				ShowInfo(unlockableI);
				backButton.SetInFocus(false);
				this.lastInputPoller.ClearStack();
				this.lastInputPoller.Push(entryObject);
			});
            trigger.triggers.Add(entry);
			
			var animator = entryObject.GetComponent<Animator>();
			animator.runtimeAnimatorController = yokaiEntry.controller;
			buttonAnimators.Add(animator);
			if (yokaiEntry.state == YokaiEntry.State.Locked) {	// Locked
				animator.enabled = false;
				buttonImage.color = lockedColor;
				buttonImage.material = lockedMaterial;
			} else if (currentIndex < 0 && yokaiEntry.state == YokaiEntry.State.Unlocked && i != YokaiIndex.RANDOM_YOKAI_ID) {
				currentIndex = i;
				playableCounter = counter;
			}
			// Clears the locked material only for Unlocked entries; Freed entries keep whatever
			// material the cell had.
			if (yokaiEntry.state == YokaiEntry.State.Unlocked) {
				buttonImage.material = null;
			}
			if (yokaiEntry.playable) {
				counter++;
			}
		}
		currentYokaiIndex = -1; // To force update, otherwise ShowInfo won't update anything
		ShowInfo(currentIndex);
		// When nothing is selectable, ShowInfo(-1) still broadcasts -1 and no cell gets focus.
		if (currentIndex != -1) {
			// This way we avoid null errors.
			EventSystem.current.SetSelectedGameObject(transform.GetChild(playableCounter).gameObject);
		}
	}

	// This is because yokai name might have been updated:
	private void UpdateInfo() {
		// Redraws the current entry by forcing a change, for example after a rename.
		var storedIndex = currentYokaiIndex;
		currentYokaiIndex = -1;
		ShowInfo(storedIndex);
	}

	private void ShowInfo(int yokaiIndex) {
		// Skips repeated selection events for the same cell.
		if (yokaiIndex == currentYokaiIndex) {
			// Don't update anything
			return;
		}
		
		currentYokaiIndex = yokaiIndex;
		// Broadcast before restyling, so listeners update playerIndex and lore even when the entry
		// is locked.
		EventManager.TriggerEvent("yokai info", new Dictionary<string, object> { {"index", yokaiIndex} });
		
		for (var i = 0; i < buttonImages.Count; i++) {
			var yokaiEntry = YokaiIndex.yokai[i];
			if (i == yokaiIndex) {
				// Current
				if (yokaiEntry.state == YokaiEntry.State.Unlocked) {
					buttonAnimators[i].enabled = true;

					buttonImages[i].color = activeColour;
					// Random doens't have species name
					var rusName = RussianHorror.GetCase(yokaiEntry.yokaiName);
					if (yokaiIndex == YokaiIndex.RANDOM_YOKAI_ID) {
						yokaiSpecies.text = String.Empty;
						yokaiName.text = rusName;
						description.text = yokaiEntry.description;
						powersButton.interactable = false;
						renameButton.interactable = false;
						selectButton.interactable = true;
					} else {
						// The species line is hidden when the given name equals the species name,
						// which is the case after renaming to an empty field.
						if (yokaiEntry.givenName == rusName) {
							yokaiSpecies.text = String.Empty;
						} else {
							yokaiSpecies.text = "(" + rusName + ")";
						}
						yokaiName.text = yokaiEntry.givenName;
						description.text = yokaiEntry.description;
						powersButton.interactable = true;
						renameButton.interactable = true;
						selectButton.interactable = true;
					}
				} else if (yokaiEntry.state == YokaiEntry.State.Locked) {	// Locked
					buttonAnimators[i].enabled = true;
					yokaiName.text = lockedText;
					yokaiSpecies.text = string.Empty;
					description.text = lockedText;
					powersButton.interactable = false;
					renameButton.interactable = false;
					selectButton.interactable = false;
				} else {
					powersButton.interactable = true;
					renameButton.interactable = false;
					selectButton.interactable = false;
				}
			} else {
				// Not current
				buttonAnimators[i].enabled = false;
				if (yokaiEntry.state == YokaiEntry.State.Unlocked) {
					buttonImages[i].color = inactiveColour;
				}
				buttonImages[i].sprite = yokaiEntry.icon;
			}
		}
	}

	public Vector3 GetIconPosition(int yokaiIndex) {
		// World position of the cell for the given yokai index.
		return buttonImages[yokaiIndex].transform.position;
	}
}
