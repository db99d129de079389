/*
 * Shows a localized hunger label and tints it by level whenever a "new satiation level" event
 * arrives.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HungerStatus : MonoBehaviour {

    public Color[] statusColors;

    private Text text;
    /// <summary>
    /// Kept so UpdateText can localize the label again later; until the first event it stays null
    /// and UpdateText does nothing.
    /// </summary>
    private string hungerLevelCode;
    
    // Use this for initialization
    void Awake () {
        text = GetComponent<Text>();
    }

    private void OnEnable() {
        EventManager.StartListening("new satiation level", ChangeStatus);
    }

    private void OnDisable() {
        EventManager.StopListening("new satiation level", ChangeStatus);
    }

    private void ChangeStatus(Dictionary<string, object> dict) {
        hungerLevelCode = (string)dict["level code"];
        UpdateText();
        int level = (int)dict["level"];
        // Levels above 0 are shifted down by one, so levels 0 and 1 both use statusColors[0] and
        // level 3 uses statusColors[2].
        text.color = statusColors[(level > 0) ? level - 1 : level];
    }

    public void UpdateText() {
        if (hungerLevelCode != null) {
            text.text = LocalizationManager.instance.GetLocalizedValue(hungerLevelCode);
        }
    }
}
