/*
 * Shows lore for the highlighted yokai and switches between its full art and a text transcript.
 * The "yokai info" event fills the art, thumbnail and transcript from the selected entry and
 * enables the lore button. "show lore" opens the panel in art view and toggles its visibility.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Lore : MonoBehaviour
{
	public Button loreButton;
	public Button nxLoreButton;
	public GameObject artButton;
	public GameObject transcriptButton;
	public Image art;
	public GameObject transcriptScrollView;
	public RectTransform transcriptContent;
	public Text transcript;
	public GameObject artThumbnail;
	public GameObject frame;
	public GameObject speechBubble;

	/// <summary>
	/// Records which of the two views is currently visible; ToggleTranscriptArt flips it.
	/// </summary>
	private bool showingArt;

	public void Show() {
		// Setting false before toggling means Show always opens in the art view.
		showingArt = false;
		ToggleTranscriptArt();
	}

	public void ToggleTranscriptArt() {
		showingArt = !showingArt;
		artButton.SetActive(!showingArt);
		art.gameObject.SetActive(showingArt);
		transcriptButton.SetActive(showingArt);
		transcriptScrollView.SetActive(!showingArt);
		// Scrolls the transcript back to the top on every switch.
		transcriptContent.localPosition = Vector3.zero;
		artThumbnail.SetActive(!showingArt);
		frame.SetActive(!showingArt);
		speechBubble.SetActive(!showingArt);
	}

	private void OnEnable() {
		EventManager.StartListening("yokai info", UpdateInfo);
		EventManager.StartListening("show lore", ShowLore);
	}

	private void OnDisable() {
		EventManager.StopListening("yokai info", UpdateInfo);
		EventManager.StopListening("show lore", ShowLore);
	}

	private void UpdateInfo(Dictionary<string, object> dict) {
		var index = (int)dict["index"];
		var yokaiEntry = YokaiIndex.yokai[index];
		// Lore is available only for unlocked entries and never for the random slot.
		loreButton.interactable = yokaiEntry.state == YokaiEntry.State.Unlocked && index != YokaiIndex.RANDOM_YOKAI_ID;
		art.sprite = yokaiEntry.art;
		artThumbnail.GetComponent<Image>().sprite = yokaiEntry.icon;
		// Joins the three lore texts with blank lines between them.
		transcript.text = yokaiEntry.lore1 + "\n\n" + yokaiEntry.lore2 + "\n\n" + yokaiEntry.lore3;
	}

	private void ShowLore(Dictionary<string, object> dict) {
		Show();
		GetComponent<DisablerHat>().Toggle();
	}

}
