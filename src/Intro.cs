/*
 * Drives the intro in which the player's captured yokai are shown. Start picks a path using the
 * GameManager cached in Awake: a capturedYokai of zero or more hides the operation panel and plays
 * the eyeball effect, while a negative value without saved yokai info starts the init operation.
 * ChangeInterface raises a flash and then fades in the yokai panel with one animated icon per
 * yokai. It glides and shrinks the icons onto their slots from yokaiList, saves yokai info, and
 * fires "reveal yokai box". Finally it sets capturedYokai to -1 and deactivates this object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;


public class Intro : MonoBehaviour
{
    public RectTransform operationPanel;
    public RectTransform yokaiPanel;
	public IntroOperation initOperation;
	public IntroOperation scanOperation;
	public IntroOperation captureOperation;
	public GameObject iconPanel;
    public GameObject yokaiIcon;
    public YokaiList yokaiList;
	public AnimationCurve placingCurve;
    public EyeballThing eyeballThing;

	/// <summary>
	/// Found by object name in Awake, so a GameObject named GameManager must exist when this scene
	/// loads.
	/// </summary>
	GameManager gameManager;


	void Awake()
    {
		gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
    }

	void Start()
    {
        if (Persistence.IsYokaiInfoPresent() && gameManager.capturedYokai < 0)
        {
            // The intro scene won't be loaded in this case.
        }
        else if (gameManager.capturedYokai >= 0)
        {
            GetComponent<DisablerHat>().Toggle();
            operationPanel.gameObject.SetActive(false);

            // Perform runs as a coroutine owned by this component, so it stops if this object is
            // deactivated.
            StartCoroutine(eyeballThing.Perform(1.5f));
        }
        else
        {
            GetComponent<DisablerHat>().Toggle();
            initOperation.Commence(1.0f);
        }
    }

    public void ShowEyeballs(float delay)
    {
        StartCoroutine(ShowEyeballsCoroutine(delay));
    }

    IEnumerator ShowEyeballsCoroutine(float delay)
    {
        yield return new WaitForSeconds(delay);
       
		// The three operations clear at the same time, and the eyeballs start in the same frame
		// without waiting for them to finish.
		StartCoroutine(initOperation.ClearCoroutine());
		StartCoroutine(scanOperation.ClearCoroutine());
		StartCoroutine(captureOperation.ClearCoroutine());
        
        StartCoroutine(eyeballThing.Perform(1.5f));
    }

    public void ChangeInterface(float delay)
    {
        EventManager.TriggerEventNoArgs("flash");
        StartCoroutine(ChangeInterfaceCoroutine(delay));
    }

    IEnumerator ChangeInterfaceCoroutine(float delay)
    {
		yield return new WaitForSeconds(delay);

        CanvasGroup yokaiGroup = yokaiPanel.GetComponent<CanvasGroup>();
        // The panel starts fully transparent so the icons created next fade in with it.
        yokaiGroup.alpha = 0;
		// Looks GameManager up by name again instead of using the cached field; the list order
		// decides each icon's slot.
		List<int> startingYokaiIndices = GameObject.Find("GameManager").GetComponent<GameManager>().CapturedYokai();
        RevealCapturedYokai(startingYokaiIndices);
        // The fade takes 51 steps from alpha 0 to 1. Each 0.01 s wait lasts at least one frame, so
        // at 60 fps the fade takes about 0.85 s, not 0.51 s.
        for (int i = 0; i <= 50; i++)
        {
            yokaiGroup.alpha = (float)i / 50;
            yield return new WaitForSeconds(0.01f);
        }
		yield return new WaitForSeconds(0.5f);
        // Child j of the panel is paired with startingYokaiIndices[j], so the panel's children
        // must be exactly the icons just created, in the same order.
        int children = iconPanel.transform.childCount;
        List<Transform> iconTransforms = new List<Transform>();
        List<Vector3> iconVectors = new List<Vector3>();

        for (int j = 0; j < children; j++)
        {
            Transform t = iconPanel.transform.GetChild(j);
            iconTransforms.Add(t);
            // Positions are stored in pairs: entry 2j is icon j's start point and entry 2j+1 is
            // its target slot.
            iconVectors.Add(t.position);
            iconVectors.Add(yokaiList.GetIconPosition(startingYokaiIndices[j]));
        }

        Vector3 startScale = new Vector3(1, 1, 1);
        Vector3 endScale = new Vector3(0.68f, 0.68f, 1);
        for (int step = 0; step <= 50; step++)
        {
            // placingCurve eases the linear progress; step 25 samples the curve at 0.5. Both
            // position and scale follow that value, and scale shrinks from 1 to 0.68.
            float t = placingCurve.Evaluate((float)step / 50);
            for (int i = 0; i < iconTransforms.Count; i++)
            {
                iconTransforms[i].position = Vector3.Lerp(iconVectors[i * 2], iconVectors[i * 2 + 1], t);
                iconTransforms[i].localScale = Vector3.Lerp(startScale, endScale, t);
            }
            yield return new WaitForSeconds(0.01f);
        }
        // Animation stops and each icon is left showing its static sprite from YokaiIndex.
        for (int i = 0; i < startingYokaiIndices.Count; i++)
        {
            int yokaiIndex = startingYokaiIndices[i];

            Animator iconAnimator = iconTransforms[i].GetComponent<Animator>();
            iconAnimator.enabled = false;

            Image icon = iconTransforms[i].GetComponent<Image>();
            icon.sprite = YokaiIndex.yokai[yokaiIndex].icon;
        }

        // Save the current yokai so we can load them at the mortuary later.
        YokaiIndex.SaveYokaiInfo();
        YokaiIndex.ReloadYokaiInfo();
        

        yield return new WaitForSeconds(0.5f);

        EventManager.TriggerEventNoArgs("reveal yokai box");
        
        yield return new WaitForSeconds(0.5f);
       
		iconPanel.SetActive(false);
		// Resetting to -1 means a later Start no longer takes the capture branch.
		gameManager.capturedYokai = -1;
		// Deactivating this object also ends this coroutine, so this has to be the last step.
		gameObject.SetActive(false);
	}

    void RevealCapturedYokai(List<int> startingYokaiIndices)
    {
        // Icons sit 80 units apart, and width spans N icons plus the gaps between them. For
        // example, N = 3 gives a width of 200; in a 400-wide panel the anchor is 100, placing
        // icons at x = 100, 180 and 260.
        int N = startingYokaiIndices.Count;
        int width = (2 * N - 1) * 40;
        int anchor = (int)((iconPanel.GetComponent<RectTransform>().rect.width - width) / 2);
        for (int i = 0; i < startingYokaiIndices.Count; i++)
        {
            YokaiEntry yokaiEntry = YokaiIndex.yokai[startingYokaiIndices[i]];
            GameObject yokaiIcon2 = Instantiate(yokaiIcon, Vector3.zero, Quaternion.identity);
            // Passing false keeps the prefab's local layout under the panel instead of keeping its
            // world position.
            yokaiIcon2.transform.SetParent(iconPanel.transform, false);

            Image yokaiImage = yokaiIcon2.GetComponent<Image>();
            yokaiImage.sprite = yokaiEntry.icon;

            RectTransform transformR = yokaiIcon2.GetComponent<RectTransform>();
            transformR.anchoredPosition = new Vector2(anchor + i * 80, 0);

            Animator iconAnimator = yokaiIcon2.GetComponent<Animator>();
            // Each icon plays its yokai's own controller until ChangeInterfaceCoroutine disables
            // the animator.
            iconAnimator.runtimeAnimatorController = yokaiEntry.controller;
        }
    }
}
