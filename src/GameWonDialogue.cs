/*
 * Start sends PutOn with true. The "game won" event handler sets the legend text from the event's
 * string argument and then sends PutOn with false. ProceedToMortuary deletes the current game and
 * loads the Mortuary scene directly, without the loading screen.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class GameWonDialogue : MonoBehaviour
{
    public Text legend;

    void OnEnable()
    {
        EventManager.StartListeningOneArg("game won", Reveal);
    }
    void OnDisable()
    {
        EventManager.StopListeningOneArg("game won", Reveal);
    }

    void Reveal(object legendObject)
    {
        // The event argument must be a string; any other type makes this cast throw.
        legend.text = (string)legendObject;
        SendMessage("PutOn", false);
    }

    void Start()
    {
        SendMessage("PutOn", true);
    }

    public void ProceedToMortuary()
    {
        Persistence.DeleteCurrentGame();
        LoadingScreen.LoadLevel("Mortuary", false);
    }
}
