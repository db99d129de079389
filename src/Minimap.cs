/*
 * Drives a minimap camera that renders into a small corner RawImage, on the left or right
 * depending on Persistence.dpad, or into a larger centred RawImage. The "init minimap" event sizes
 * all render textures from the level's width and height and centres the camera on the level. "ui
 * change" chooses the corner and rebuilds the small texture. ToggleMap switches views instantly.
 * ToggleMapAnimated runs two TransitionMap coroutines that grow one image, shrink the other and
 * crop their uvRect to match. embiggen records which view is active, and minimapInTransition and
 * minimapIsBlocked stop animated toggles.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class Minimap : MonoBehaviour
{
    public Camera minimapCamera;
    public RawImage smallMinimapLeft;
    public RawImage smallMinimapRight;
    public RawImage bigMinimap;

    public AnimationCurve minimapEnlarge;
    public AnimationCurve minimapShrink;
    /// <summary>
    /// The number of resize steps spread over minimapTransitionTime.
    /// </summary>
    public int minimapTransitionSteps;
    public float minimapTransitionTime;

    public AudioClip sfx;

    public Text levelInfoLabel;

    /// <summary>
    /// Empty until UpdateFloorLabel runs, so until then the label is a space followed by the floor
    /// number.
    /// </summary>
    string floorText = string.Empty;

    /// <summary>
    /// True while the big map is the active view.
    /// </summary>
    bool embiggen;

    /// <summary>
    /// Zero until the first level init, and UiChangeListener skips rebuilding textures while it is
    /// zero.
    /// </summary>
    Vector2 smallMapSize;
    Vector2 bigMapSize;

    Vector2 smallMapPos;
    Vector2 smallMapPosLeft;
    Vector2 smallMapPosRight;
    Vector2 bigMapPos;

    bool minimapInTransition;
    bool minimapIsBlocked;

    /// <summary>
    /// Only assigned in UiChangeListener. InitMinimapListener dereferences it, so a "ui change"
    /// must have run first.
    /// </summary>
    RawImage smallMinimap;
    int levelIndex;
    int levelWidth;
    int levelHeight;


    private void OnEnable()
    {
        EventManager.StartListening("init minimap", InitMinimapListener);
        EventManager.StartListeningNoArgs("ui change", UiChangeListener);
        EventManager.StartListeningNoArgs("ui conceal", BlockMinimap);
        EventManager.StartListeningNoArgs("ui reveal", UnblockMinimap);
    }

    private void OnDisable()
    {
        EventManager.StopListening("init minimap", InitMinimapListener);
        EventManager.StopListeningNoArgs("ui change", UiChangeListener);
        EventManager.StopListeningNoArgs("ui conceal", BlockMinimap);
        EventManager.StopListeningNoArgs("ui reveal", UnblockMinimap);
    }

    private void UiChangeListener()
    {
        // A dpad value of 1 selects the right corner, and any other value selects the left. The
        // unused corner image is hidden.
        if (Persistence.dpad == 1)
        {
            smallMinimap = smallMinimapRight;
            smallMinimapLeft.gameObject.SetActive(false);
            smallMapPos = smallMapPosRight;
        }
        else
        {
            smallMinimap = smallMinimapLeft;
            smallMinimapRight.gameObject.SetActive(false);
            smallMapPos = smallMapPosLeft;
        }

        if (smallMapSize != Vector2.zero)
        {
            if (smallMinimap.texture != null)
            {
                ((RenderTexture)smallMinimap.texture).Release();
            }

            smallMinimap.texture = MakeRenderTexture((int)smallMapSize.x, (int)smallMapSize.y);
            smallMinimap.rectTransform.sizeDelta = smallMapSize;
            smallMinimap.rectTransform.anchoredPosition = smallMapPos;

            // While the big map is active, the camera keeps rendering to the big texture and the
            // small image stays hidden.
            if (embiggen)
            {
                minimapCamera.targetTexture = (RenderTexture)bigMinimap.texture;
            }
            else
            {
                smallMinimap.gameObject.SetActive(true);
                // A full uvRect removes any cropping left over from TransitionMap.
                smallMinimap.uvRect = new Rect(0, 0, 1, 1);
                minimapCamera.targetTexture = (RenderTexture)smallMinimap.texture;
            }
        }
    }

    private void BlockMinimap()
    {
        minimapIsBlocked = true;
    }
    private void UnblockMinimap()
    {
        minimapIsBlocked = false;
    }

    private void InitMinimapListener(Dictionary<string, object> dict)
    {
        // passing parameters by dictionary
        if (dict != null)
        {
            levelWidth = (int)dict["width"];
            levelHeight = (int)dict["height"];
            levelIndex = (int)dict["levelIndex"] + 1;
        }

        // A width of 0 means no level size has been received yet. A null dict reuses the last
        // stored size.
        if (levelWidth == 0)
        {
            return;
        }

        smallMapSize = new Vector2(levelWidth, levelHeight);
        // Integer arithmetic. A width of 40 gives x = -32 for the right corner and +32 for the
        // left. A width of 41 gives -63/2 = -31.
        smallMapPosRight = new Vector2(-(104 - levelWidth) / 2, -65);
        smallMapPosLeft = new Vector2(-smallMapPosRight.x, smallMapPosRight.y);
        smallMapPos = Persistence.dpad == 1 ? smallMapPosRight : smallMapPosLeft;

        if (smallMinimap.texture != null)
        {
            ((RenderTexture)smallMinimap.texture).Release();
        }

        smallMinimap.texture = MakeRenderTexture(levelWidth, levelHeight);
        smallMinimap.rectTransform.sizeDelta = smallMapSize;
        smallMinimap.rectTransform.anchoredPosition = smallMapPos;

        // 208 only available width
        float widthQutient = 3;
        // Both dimensions are tripled, so a 40×30 level gives a 120×90 big map.
        int bigWidth = (int)(levelWidth * widthQutient);
        // 120 max available height
        int bigHeight = (int)(levelHeight * widthQutient);
        bigMapSize = new Vector2(bigWidth, bigHeight);

        RectTransform panelRect = transform.parent.parent.GetComponent<RectTransform>();
        // Centres the map in the grandparent panel. A 208×120 panel with a 120×90 map gives (44,
        // -15).
        bigMapPos = new Vector2((panelRect.sizeDelta.x - bigWidth) / 2, -(panelRect.sizeDelta.y - bigHeight) / 2);

        if (bigMinimap.texture != null)
        {
            ((RenderTexture)bigMinimap.texture).Release();
        }

        bigMinimap.texture = MakeRenderTexture(bigWidth, bigHeight);
        bigMinimap.rectTransform.sizeDelta = bigMapSize;
        bigMinimap.rectTransform.anchoredPosition = bigMapPos;

        bigMinimap.gameObject.SetActive(false);

        minimapCamera.targetTexture = (RenderTexture)smallMinimap.texture;
        // The orthographic size is half the level height, so the level fits vertically. The -0.5
        // centres a grid whose cells sit at integer coordinates, so a width of 40 puts x at 19.5.
        minimapCamera.orthographicSize = levelHeight / 2f;
        minimapCamera.transform.position = new Vector3(levelWidth / 2f - 0.5f, levelHeight / 2f - 0.5f, minimapCamera.transform.position.z);

        levelInfoLabel.text = floorText + " " + levelIndex;

        // If the big view was active, the flag is cleared so that ToggleMap flips it back on and
        // re-shows the big map with its new texture.
        if (embiggen)
        {
            embiggen = false;
            ToggleMap();
        }
    }

    public void UpdateFloorLabel(string floorTextCode)
    {
        floorText = LocalizationManager.instance.GetLocalizedValue(floorTextCode);
        levelInfoLabel.text = floorText + " " + levelIndex;
    }

    /// <summary>
    /// An instant switch with no sound, no animation and no check of the block or transition flags.
    /// </summary>
    public void ToggleMap()
    {
        embiggen = !embiggen;
        if (embiggen)
        {
            smallMinimap.gameObject.SetActive(false);
            bigMinimap.gameObject.SetActive(true);
            minimapCamera.targetTexture = (RenderTexture)bigMinimap.texture;
        }
        else
        {
            smallMinimap.gameObject.SetActive(true);
            bigMinimap.gameObject.SetActive(false);
            minimapCamera.targetTexture = (RenderTexture)smallMinimap.texture;
        }
    }

    public void ToggleMapAnimated()
    {
        if (minimapInTransition || minimapIsBlocked)
        {
            return;
        }
        minimapInTransition = true;

        embiggen = !embiggen;
        if (embiggen)
        {
            bigMinimap.gameObject.SetActive(true);
            // The camera switches at once while the big image grows from 0 and the small one
            // shrinks to 0.
            StartCoroutine(TransitionMap(bigMinimap, 0, bigMapSize.y, bigMapSize.y, minimapEnlarge));
            StartCoroutine(TransitionMap(smallMinimap, smallMapSize.y, 0, smallMapSize.y, minimapShrink));
            minimapCamera.targetTexture = (RenderTexture)bigMinimap.texture;
        }
        else
        {
            smallMinimap.gameObject.SetActive(true);
            StartCoroutine(TransitionMap(smallMinimap, 0, smallMapSize.y, smallMapSize.y, minimapEnlarge));
            StartCoroutine(TransitionMap(bigMinimap, bigMapSize.y, 0, bigMapSize.y, minimapShrink));
            minimapCamera.targetTexture = (RenderTexture)smallMinimap.texture;
        }
        EventManager.TriggerEventOneArg("play sfx", sfx);
    }

    private IEnumerator TransitionMap(RawImage rawImage, float startHeight, float endHeight, float fullHeight, AnimationCurve curve)
    {
        Vector2 oldSize = new Vector2(rawImage.rectTransform.sizeDelta.x, startHeight);
        Vector2 newSize = new Vector2(rawImage.rectTransform.sizeDelta.x, endHeight);
        // For example, 0.3 s over 6 steps waits 0.05 s per step.
        float stepTime = minimapTransitionTime / minimapTransitionSteps;
        for (int step = 1; step <= minimapTransitionSteps; step++)
        {
            // Steps start at 1, so the first size is already 1/steps of the way, and the last step
            // evaluates the curve at exactly 1.
            float time = curve.Evaluate(step / (float)minimapTransitionSteps);
            Vector2 currentSize = Vector2.Lerp(oldSize, newSize, time);
            rawImage.rectTransform.sizeDelta = currentSize;
            float uvHeight = currentSize.y / fullHeight;
            Rect uvRect = rawImage.uvRect;
            // The uv height matches the visible fraction and is anchored to the top of the
            // texture, so the image is revealed rather than squashed. A current height of 45 out
            // of 90 gives y 0.5 and height 0.5.
            rawImage.uvRect = new Rect(uvRect.x, 1 - uvHeight, uvRect.width, uvHeight);
            yield return new WaitForSeconds(stepTime);
        }

        // Both coroutines of a pair clear this, so the first one to finish re-enables toggling.
        minimapInTransition = false;

        if (endHeight == 0)
        {
            rawImage.gameObject.SetActive(false);
        }
    }

    private RenderTexture MakeRenderTexture(int width, int height)
    {
        // Point filtering and no depth buffer or anisotropy.
        var texture = new RenderTexture(width, height, 0);
        texture.filterMode = FilterMode.Point;
        texture.anisoLevel = 0;
        texture.depth = 0;
        return texture;
    }
}
