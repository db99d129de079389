/*
 * Plays the eyeball effect whenever "show summon" fires. ShowYokai waits 0.5 s, then fades in the
 * yokai panel with one animated icon per captured yokai in a centred row. After a hold it fades
 * the panel out, saves yokai info, sets capturedYokai to -1 and loads the Mortuary scene without
 * the loading screen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class SummonRitualComplete : MonoBehaviour
{
	public EyeballThing eyeballThing;
    public GameObject yokaiPanel;
    public GameObject iconPanel;
    public GameObject yokaiIcon;
    public UnityEvent onRitualFinished;


	void OnEnable()
    {
		EventManager.StartListeningNoArgs("show summon", ShowTheMagic);
    }

    void OnDisable()
    {
        EventManager.StopListeningNoArgs("show summon", ShowTheMagic);
	}

	public void ShowTheMagic()
    {
		StartCoroutine(eyeballThing.Perform(1.5f));
    }

	public void ShowYokai()
    {
		StartCoroutine(ChangeInterfaceCoroutine(0.5f));
    }

	IEnumerator ChangeInterfaceCoroutine(float delay)
    {
		yield return new WaitForSeconds(delay);

		// Looked up by name on each run, so an object named GameManager must exist.
		GameManager gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();

        CanvasGroup yokaiGroup = yokaiPanel.GetComponent<CanvasGroup>();
        yokaiGroup.alpha = 0;
        List<int> startingYokaiIndices = gameManager.CapturedYokai();
        RevealCapturedYokai(startingYokaiIndices);
        // The fade takes 51 steps of one frame each, so its length depends on frame rate: about
        // 0.85 s at 60 fps.
        for (int i = 0; i <= 50; i++)
        {
            yokaiGroup.alpha = (float)i / 50;
            yield return new WaitForEndOfFrame();
        }
		yield return new WaitForSeconds(0.5f);
        int children = iconPanel.transform.childCount;
        List<Transform> iconTransforms = new List<Transform>();

        for (int j = 0; j < children; j++)
        {
            Transform t = iconPanel.transform.GetChild(j);
            iconTransforms.Add(t);
        }
		// Holds the fully visible panel for one second before fading out.
		yield return new WaitForSeconds(1.0f);

        for (int i = 0; i <= 50; i++)
        {
			// Mirrors the fade-in, taking alpha from 1 to 0 over 51 frames.
			yokaiGroup.alpha = 1.0f - (float)i / 50;
			yield return new WaitForEndOfFrame();
		}
        YokaiIndex.SaveYokaiInfo();
		// Cleared before the scene change so no captured yokai is left pending.
		gameManager.capturedYokai = -1;
		LoadingScreen.LoadLevel("Mortuary", false);
	}

    void RevealCapturedYokai(List<int> startingYokaiIndices)
    {
        int N = startingYokaiIndices.Count;
        // The row spans N icons at an 80-unit pitch. N = 1 gives a width of 40; in a 200-wide
        // panel the anchor is 80, and the single icon sits at x = 80.
        int width = (2 * N - 1) * 40;
        int anchor = (int)((iconPanel.GetComponent<RectTransform>().rect.width - width) / 2);
        for (int i = 0; i < startingYokaiIndices.Count; i++)
        {
            YokaiEntry yokaiEntry = YokaiIndex.yokai[startingYokaiIndices[i]];
            // New icons are added without removing the panel's existing children, so each run adds
            // to whatever the panel already holds.
            GameObject yokaiIcon2 = Instantiate(yokaiIcon, Vector3.zero, Quaternion.identity);
            yokaiIcon2.transform.SetParent(iconPanel.transform, false);

            Image yokaiImage = yokaiIcon2.GetComponent<Image>();
            yokaiImage.sprite = yokaiEntry.icon;

            RectTransform transformR = yokaiIcon2.GetComponent<RectTransform>();
            transformR.anchoredPosition = new Vector2(anchor + i * 80, 0);

            Animator iconAnimator = yokaiIcon2.GetComponent<Animator>();
            iconAnimator.runtimeAnimatorController = yokaiEntry.controller;
        }
    }
}
