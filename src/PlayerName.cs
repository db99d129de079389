/*
 * Shows the player's name in a UI Text and replaces it whenever a "player name" event arrives
 * carrying the name under "name".
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlayerName : MonoBehaviour
{
    public Text nameText;

    private void OnEnable()
    {
        EventManager.StartListening("player name", NameChangeListener);
    }

    private void OnDisable()
    {
        EventManager.StopListening("player name", NameChangeListener);
    }

    private void NameChangeListener(Dictionary<string, object> args)
    {
        nameText.text = (string) args["name"];
    }
}
