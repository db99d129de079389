/*
 * Offers static scene-loading helpers and runs the intermediate loading scene. LoadLevel with the
 * loading screen stores the target in the static nextScene and opens the "Loading" scene. That
 * scene's Start fills a progress bar over a fixed one-second timer while the target loads in the
 * background with activation held, then tints the hint, waits one more second and lets the target
 * activate. With no stored target, only the bar animation runs. A random localized hint appears
 * once localization reports it is ready.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;


public class LoadingScreen : MonoBehaviour
{
    public const string TITLE = "TitleMenu";
    public const string INTRO = "Intro";
    public const string GAME = "InGameScene";
	public const string CHARACTER_SELECT = "CharacterCreation";
    public const string MORTUARY = "Mortuary";

    private const string LOADING = "Loading"; // The name of this scene

    public Slider loadingBar;
    public Color finishedLoadingColor;
    public Text hint;
    [Multiline] public string[] loadingHints;

    /// <summary>
    /// Static, so it survives the switch into the loading scene. Nothing here clears it, so it
    /// keeps the last target set through the loading screen.
    /// </summary>
    static string nextScene; // Since this is meant to load the next scene.
    AsyncOperation async;
    /// <summary>
    /// The bar follows this fixed duration, not the actual async progress.
    /// </summary>
    float time; // How long to load the scene.
    float timePile; // Actual elapsed time.
    

    public static void LoadLevel(string level)
    {
        LoadLevel(level, true);
    }
    
    /// <summary>
    /// With loadingScreen false, the target loads directly and nextScene is left unchanged.
    /// </summary>
    public static void LoadLevel(string level, bool loadingScreen)
    {
        if (loadingScreen)
        {
            nextScene = level;
            SceneManager.LoadSceneAsync(LOADING, LoadSceneMode.Single);
        }
        else
        {
            SceneManager.LoadSceneAsync(level, LoadSceneMode.Single);
        }
    }

    /// <summary>
    /// Additive mode keeps the current scene loaded alongside the new one.
    /// </summary>
    public static void LoadLevelAdditive(string level)
    {
        SceneManager.LoadSceneAsync(level, LoadSceneMode.Additive);
    }

    void Start()
    {
        time = 1f;
        timePile = 0f;

        // Loading bar.
        loadingBar.value = 0f;

        // Hint.
        StartCoroutine(WaitForLanguageToLoad());

        // Start the next scene.
        if (nextScene != null)
        {
            StartCoroutine(LoadNextLevelAsync());
        }
        else
        {
            StartCoroutine(EditorDemo());
        }
    }

    IEnumerator WaitForLanguageToLoad()
    {
        while (!LocalizationManager.instance.GetIsReady())
        {
            yield return null;
        }
        // loadingHints holds localization keys. Integer Random.Range excludes the upper bound, so
        // it picks an index from 0 to Length-1.
        hint.text = LocalizationManager.instance.GetLocalizedValue(loadingHints[Random.Range(0, loadingHints.Length)]);
    }

    IEnumerator LoadNextLevelAsync()
    {
        async = SceneManager.LoadSceneAsync(nextScene, LoadSceneMode.Single);
        // With activation held, the load stops at about 90 percent and waits, so the switch
        // happens only when this flag is set back to true below.
        async.allowSceneActivation = false; // Do the loading in the background
        // At 60 fps each frame adds about 0.0167, so the bar fills in roughly 60 frames; the loop
        // exits once timePile passes 1.
        while (timePile <= time)
        {
            timePile += Time.deltaTime;
            loadingBar.value = Mathf.Min(timePile / time, 1f);
            yield return new WaitForEndOfFrame();
        }
        hint.color = finishedLoadingColor;
        yield return new WaitForSeconds(1f);
        // Activation then completes the load, and LoadSceneMode.Single replaces the loading scene.
        async.allowSceneActivation = true;
    }

    IEnumerator EditorDemo()
    {
        while (timePile <= time)
        {
            timePile += Time.deltaTime;
            loadingBar.value = Mathf.Min(timePile / time, 1f);
            yield return new WaitForEndOfFrame();
        }
        hint.color = finishedLoadingColor;
    }
}
