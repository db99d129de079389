/*
 * Shows a message log that sits folded as a short strip and animates open to fill its parent
 * panel. Awake creates the Log store and then waits until LocalizationManager.instance exists
 * before Init measures the folded height and sets the folded state. Each "log" event adds to the
 * Log and redraws all of the text. Toggle flips the folded flag and starts Animate, which clears
 * inProcess when it finishes and then applies the end-state settings, so Toggle calls made during
 * an animation are ignored.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Rewired;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MessageLog : MonoBehaviour
{
    public Text text;
    public int linesInFoldedMode;
    [HideInInspector]
    public Log log;
    public AnimationCurve unfoldCurve;
    public AnimationCurve foldCurve;
    /// <summary>
    /// Length in seconds of the fold and unfold animations; Animate divides by it.
    /// </summary>
    public float time;
    /// <summary>
    /// Overwritten with the parent's rect size on every unfold and then used as the start size for
    /// the next fold.
    /// </summary>
    public Vector2 unfoldedSize;
    public Color unfoldedColor;
    public GameObject scrollbar;

    public UnityEvent foldedEvent;
    public UnityEvent unfoldedEvent;

    public Image viewportBackground;
    public RectTransform toggleIconTransform;
    public RectTransform contentRectTransform;

    /// <summary>
    /// Toggle flips this before Animate starts, so Animate's final branch reads the target state
    /// rather than the old one.
    /// </summary>
    private bool folded;
    private bool inProcess;
    private Vector2 foldedSize;
    private Color foldedColor;
    private RectTransform rectTransform;
    private ScrollRect scrollRect;
    private Image background;
    private Vector2 foldedPos;
    private Vector2 foldedSizeOriginal;
    private Player player;
    /// <summary>
    /// Captured in Awake before any scrolling, and restored after each fold so the content snaps
    /// back to its starting offset.
    /// </summary>
    private Vector3 contentFoldedPos;

    private void OnEnable()
    {
        EventManager.StartListening("log", Log);
        EventManager.StartListeningNoArgs("changed language", AdjustSize);
    }

    private void OnDisable()
    {
        EventManager.StopListening("log", Log);
        EventManager.StopListeningNoArgs("changed language", AdjustSize);
    }

    private IEnumerator WaitForLanguageToLoad()
    {
        // Checks once per frame; rectTransform, player and the other cached references stay unset
        // until Init runs.
        while (LocalizationManager.instance == null)
        {
            yield return null;
        }
        Init();
    }

    private void AdjustSize()
    {
        // folded stays false until Init, so a language event that arrives earlier does nothing
        // here instead of touching the still-null rectTransform.
        if (folded)
        {
            rectTransform.sizeDelta = foldedSize;
        }
    }

    private void Log(Dictionary<string, object> dict)
    {
        log.AddMessage(dict);
        ShowLog();
    }

    public void ShowLog()
    {
        // Rebuilt from scratch each time. Each line is inserted at the front, so messages A then B
        // produce "B\nA\n". A message with count 3 and text "Hit" becomes "Hit x3".
        var sb = new StringBuilder();
        foreach (var message in log.messages)
        {
            if (message.count > 1)
            {
                sb.Insert(0, string.Format("{0} x{1}\n", message.text, message.count));
            }
            else
            {
                sb.Insert(0, string.Format("{0}\n", message.text));
            }
        }
        text.text = sb.ToString();
    }

    private void Awake()
    {
        log = new Log();
        contentFoldedPos = contentRectTransform.localPosition;
        StartCoroutine(WaitForLanguageToLoad());
    }

    private void Init()
    {
        // calculate size of folded window
        // max 3 lines, fit to content
        string storedText = text.text;
        // The three-line sample exists only for the measurement. The stored text is put back so
        // any messages already logged remain.
        text.text = "a\nb\nc";
        rectTransform = GetComponent<RectTransform>();
        // Three lines' preferred height plus 6 units of padding. The width stays at the current
        // sizeDelta.x.
        float height = LayoutUtility.GetPreferredHeight(text.rectTransform) + 3 + 3;
        text.text = storedText;
        foldedSize = new Vector2(rectTransform.sizeDelta.x, height);
        rectTransform.sizeDelta = foldedSize;

        foldedSizeOriginal = foldedSize;
        folded = true;
        inProcess = false;

        // Unfolding animates anchoredPosition from here to zero, and folding animates it back.
        foldedPos = rectTransform.anchoredPosition;
        background = GetComponent<Image>();
        foldedColor = background.color;

        scrollbar.SetActive(false);
        scrollRect = GetComponent<ScrollRect>();
        scrollRect.enabled = false;

        AdjustSize();
        player = ReInput.players.GetPlayer(0);
    }

    public void Toggle()
    {
        if (inProcess)
        {
            return;
        }
        inProcess = true;

        folded = !folded;
        if (folded)
        {
            // The toggle icon's y scale goes from 1 to -1 while folding and back again while
            // unfolding, which flips it vertically.
            StartCoroutine(Animate(unfoldedSize, foldedSize, new Vector3(1, 1, 1), new Vector3(1, -1, 1), Vector2.zero, foldedPos, unfoldedColor, foldedColor, foldCurve));

            // enable all input, as long as event isnt all consuming, its fine
            player.controllers.maps.SetMapsEnabled(true, RewiredConsts.Category.System);
            InputRuler.instance.state = InputRuler.STATE_DEFAULT;
        }
        else
        {
            // Scrolling is switched on before the unfold animation starts, so it can be used while
            // the window grows.
            scrollRect.enabled = true;
            scrollbar.SetActive(true);

            var parentRT = transform.parent.GetComponent<RectTransform>();
            unfoldedSize = new Vector3(parentRT.rect.width, parentRT.rect.height);

            StartCoroutine(Animate(foldedSize, unfoldedSize, new Vector3(1, -1, 1), new Vector3(1, 1, 1), foldedPos, Vector2.zero, foldedColor, unfoldedColor, unfoldCurve));
            // disable all input except log fold and scroll
            player.controllers.maps.SetMapsEnabled(false, RewiredConsts.Category.System);
            InputRuler.instance.state = InputRuler.STATE_LOG;
        }
    }

    IEnumerator Animate(Vector2 sizeA, Vector2 sizeB, Vector3 scaleA, Vector3 scaleB, Vector2 posA, Vector2 posB, Color start, Color end, AnimationCurve curve)
    {
        float timePile = 0;
        // The loop runs while timePile is at or below time, so the last pass uses a ratio slightly
        // past 1. For example, with time 0.5 and frames of 0.016 s it ends after 32 frames at a
        // ratio of 1.024.
        while (timePile <= time)
        {
            timePile += Time.deltaTime;
            float part = curve.Evaluate(timePile / time);
            rectTransform.anchoredPosition = Vector2.Lerp(posA, posB, part);
            rectTransform.sizeDelta = Vector2.Lerp(sizeA, sizeB, part);
            toggleIconTransform.localScale = Vector3.Lerp(scaleA, scaleB, part);
            background.color = Color.Lerp(start, end, part);
            yield return new WaitForEndOfFrame();
        }
        inProcess = false;

        if (folded)
        {
            scrollRect.enabled = false;
            scrollbar.SetActive(false);

            // Resets any scroll offset so the folded strip shows the start of the content.
            contentRectTransform.localPosition = contentFoldedPos;

            // Once folded, the text and viewport no longer receive pointer raycasts.
            text.raycastTarget = false;
            viewportBackground.raycastTarget = false;

            foldedEvent.Invoke();
        }
        else
        {
            unfoldedEvent.Invoke();

            text.raycastTarget = true;
            viewportBackground.raycastTarget = true;
            // Selects the scrollbar so navigation input reaches it.
            EventSystem.current.SetSelectedGameObject(scrollbar);
        }
    }
}
