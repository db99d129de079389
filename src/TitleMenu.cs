/*
 * Drives the title screen. SetUp shows New Game and Continue according to saved data, and it
 * reruns on each yokai data reset event while the menu is enabled. HandleButton turns action
 * strings into scene loads or quitting, and a loadingLevel flag blocks further actions once one
 * has begun. Start also shows the version and loads stats, then makes Android Java calls through
 * the Unity player's current activity.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using System.Collections;

public class TitleMenu : MonoBehaviour
{
    /// <summary>
    /// Static so it survives the scene change; when set, the next SetUp selects the mortuary button
    /// and clears the flag.
    /// </summary>
    public static bool fromMortuary;

    public Text version;
    
    public DisablerHat newGameConirmationDialogue;
    public Button newGameButton;
    public Button continueButton;
    public Button exitButton;
    public Button mortuaryButton;

    private bool pressedContinue;
    private bool loadingLevel;

    void Start ()
    {
        SetUp();

        version.text = Application.version + " (c)2017 PRIRITEC";
        Persistence.LoadStats();

        pressedContinue = false;
        
        var manager = new AndroidJavaClass("net.gree.reward.sdk.GreeAdsReward");
        manager.CallStatic("setAppInfo", "YOUR_GREE_SITE_ID", "YOUR_GREE_SITE_KEY", false);
        
        var cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        var obj_Activity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

        manager.CallStatic<bool>("sendAction", obj_Activity, "YOUR_GREE_CAMPAIGN_ID", "install", "kemcogarravex://", string.Empty);
    }

    void OnEnable()
    {
        EventManager.StartListeningNoArgs("yokai data reset", SetUp);
    }

    void OnDisable()
    {
        EventManager.StopListeningNoArgs("yokai data reset", SetUp);
    }

    public void HandleButton(string action)
    {
        // Once a load or quit starts, every further action is ignored, so a double press cannot
        // start a second load.
        if (loadingLevel)
            return;

        switch (action)
        {
            case "exit":
                loadingLevel = true;
                StartCoroutine(Quit());
                break;
            case "new game":
                // Ask if wants to override
                if (Persistence.IsCurrentGamePresent())
                {
                    // With a saved run, New Game opens a confirmation instead and leaves
                    // loadingLevel unset, so the menu stays usable; EraseCurrentGame deletes that
                    // run.
                    newGameConirmationDialogue.Toggle(newGameButton.gameObject);
                }
                else
                {
                    LoadingScreen.LoadLevel("Intro", false);
                    loadingLevel = true;
                }
                break;
            case "continue":
                // pressedContinue is reset only in Start, so Continue runs at most once per visit
                // to this screen, in addition to the loadingLevel guard.
                if (pressedContinue)
                    return;

                pressedContinue = true;
                loadingLevel = true;
                // Check if he got to where plot was
                if (Persistence.IsCurrentGamePresent())
                {
                    // Only this load omits the second argument, which the other loads pass as
                    // false.
                    LoadingScreen.LoadLevel("InGameScene");
                }
                else
                {
                    // Start the dungeon
                    LoadingScreen.LoadLevel("CharacterCreation", false); 
                }
                break;
            case "morgue":
                LoadingScreen.LoadLevel("Mortuary", false);
                loadingLevel = true;
                break;
            default:
                break;
        }
    }

    public void EraseCurrentGame()
    {
        Persistence.DeleteCurrentGame();
    }

    public void SetUp()
    {
        // With yokai info saved, Continue always shows and New Game only when a current run
        // exists; without it, only New Game shows.
        if (Persistence.IsYokaiInfoPresent())
        {
            newGameButton.gameObject.SetActive(Persistence.IsCurrentGamePresent());
            continueButton.gameObject.SetActive(true);
        }
        else
        {
            newGameButton.gameObject.SetActive(true);
            continueButton.gameObject.SetActive(false);
        }

        if (fromMortuary)
        {
            fromMortuary = false;
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(mortuaryButton.gameObject);
        }
    }

    IEnumerator Quit()
    {
        // loadingLevel is already set, so the menu ignores input during this 0.1 s wait before
        // quitting.
        yield return new WaitForSeconds(0.1f);

        Application.Quit();
    }
}
