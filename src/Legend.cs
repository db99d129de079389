/*
 * Presents a two-part legend text. Start types the first text, and that TextTyper's event calls
 * ScrollIntroTexts, which slides both texts up by scrollAmount over scrollSteps steps and then
 * types the second text. ToTheIntro disables the skip button, starts fading this object's
 * CanvasGroup, and requests CharacterCreation without the loading screen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;


public class Legend : MonoBehaviour
{
    public GameObject introText1;
    public GameObject introText2;
    public Button skipButton;

    public float scrollAmount;
    public float scrollTime;
    public int scrollSteps;
    public float fadeOutTime;

    void Start()
    {
        introText1.GetComponent<TextTyper>().StartTyping();
    }

    // Called by the event of the TextTyper
    public void ScrollIntroTexts()
    {
        StartCoroutine(ScrollTextsUp());
    }

    IEnumerator ScrollTextsUp()
    {
        // Wait per step; for example, scrollTime 2 with scrollSteps 40 waits 0.05 s. If
        // scrollSteps is 0 the loop body never runs and the second text starts typing at once.
        float tps = scrollTime / scrollSteps;

        RectTransform introText1Transform = introText1.GetComponent<RectTransform>();
        // Start positions are captured once, and each step offsets from them, so rounding errors
        // do not accumulate.
        Vector2 introText1Pos = introText1Transform.localPosition;

        RectTransform introText2Transform = introText2.GetComponent<RectTransform>();
        Vector2 introText2Pos = introText2Transform.localPosition;

        for (int step = 1; step <= scrollSteps; step++)
        {
            // With scrollAmount 100 and 4 steps, the offsets are 25, 50, 75 and 100.
            float dy = (float)step / (float)scrollSteps * scrollAmount;
            introText1Transform.localPosition = new Vector2(introText1Pos.x, introText1Pos.y + dy);
            introText2Transform.localPosition = new Vector2(introText2Pos.x, introText2Pos.y + dy);
            yield return new WaitForSeconds(tps);
        }

        introText2.GetComponent<TextTyper>().StartTyping();
    }

    // Called by the proceed button
    public void ToTheIntro()
    {
        skipButton.interactable = false;
        StartCoroutine(FadeOut(fadeOutTime));
        // The scene load starts in the same frame as the fade, so the fade is visible only until
        // the new scene replaces this one.
        LoadingScreen.LoadLevel("CharacterCreation", false);
    }

    IEnumerator FadeOut(float time)
    {
        CanvasGroup canvasGroup = GetComponent<CanvasGroup>();
        float alpha = 1.0f;
        // Alpha drops by 0.05 per frame, so the fade reaches zero after about 20 frames.
        while (alpha > 0.0f)
        {
            alpha -= 0.05f;
            canvasGroup.alpha = alpha;
            yield return new WaitForEndOfFrame();
        }
    }
}
