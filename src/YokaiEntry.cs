/*
 * Holds the data for one yokai: localized names and lore, sprites, prefab, unlock state and
 * player-given name. The localized strings are reloaded from their keys on every "changed
 * language" event and after Restore. Snapshot copies the subset that is saved and loaded, and
 * Restore writes it back.
 */
using System;
using UnityEngine;

public class YokaiEntry : MonoBehaviour
{
	public enum State {
		Locked,
		Unlocked,
		Freed
	} 
	public string yokaiName;
	public string yokaiNameKey;
	public string givenName;
	public int yokaiIndex;
	[TextArea(3, 6)] public string description;
	public string descriptionKey;
	[TextArea(3, 6)] public string legend;
	[TextArea(4, 10)] public string lore1;
	public string lore1Key;
	[TextArea(4, 10)] public string lore2;
	public string lore2Key;
	[TextArea(4, 10)] public string lore3;
	public string lore3Key;
	public Sprite icon;
	public Sprite art;
	public RuntimeAnimatorController controller;
	public GameObject prefab;
	public YokaiEntry.State state;
	public bool playable;
	public int tier;
	public bool countsAsKill;
	public bool playedPreviously;
	
	private void OnEnable()
	{
		EventManager.StartListeningNoArgs("changed language", UpdateText);
	}

	private void OnDisable() {
		EventManager.StopListeningNoArgs("changed language", UpdateText);
	}

	[Serializable]
	public class Snapshot
	{
		public string givenName;
        public State state;
		public int yokaiIndex;
		/// <summary>
		/// Marks the field as optional for serialization, so older data without it can still be
		/// read; the field is then false.
		/// </summary>
		[System.Runtime.Serialization.OptionalField]
		public bool playedPreviously;

		public Snapshot(YokaiEntry entry) {
			givenName = entry.givenName;
			state = entry.state;
			yokaiIndex = entry.yokaiIndex;
			playedPreviously = entry.playedPreviously;
		}
	}

	/// <summary>
	/// Copies the given name, state and played flag back; yokaiIndex keeps the component's own
	/// value.
	/// </summary>
	public void Restore(YokaiEntry.Snapshot snapshot) {
		givenName = snapshot.givenName;
        state = snapshot.state;
		playedPreviously = snapshot.playedPreviously;
		UpdateText();
	}

	private void UpdateText() {
		// To avoid nulls. Think some entries are serialized as null instead of empty strings
		if (yokaiNameKey != null && yokaiNameKey != String.Empty) {
			yokaiName = LocalizationManager.instance.GetLocalizedValue(yokaiNameKey);
			description = LocalizationManager.instance.GetLocalizedValue(descriptionKey);
			lore1 = LocalizationManager.instance.GetLocalizedValue(lore1Key);
			lore2 = LocalizationManager.instance.GetLocalizedValue(lore2Key);
			lore3 = LocalizationManager.instance.GetLocalizedValue(lore3Key);
		}
	}
}
