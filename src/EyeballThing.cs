/*
 * Plays a timed screen effect. Start measures the panel and one eyeball prefab, and Perform uses
 * those sizes, after its delay, to lay a grid of eyeballs over the panel, enlarging a few interior
 * ones and spawning them at staggered times. Later, FixStare swaps each eye's sprite and pulls it
 * toward the centre before destroying it. Enlarge then fires onComplete, destroys any object
 * tagged "Level" and fades this object's Image alpha along the flash curve. The coroutines share
 * the eyeballs list: PlaceEyeball fills it and FixStare reads it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class EyeballThing : MonoBehaviour {
    public GameObject eyeball;
    public Sprite fixedEyeball;
    public float firstEyeTime;
    public float eyeOpeningInterval;
    public float lookingTime;
    public AnimationCurve eyeballPull;
    public int eyeballPullSteps;
    public AnimationCurve flash;
    public UnityEvent onComplete; // Will be run right befor flashbang.

    private List<RectTransform> eyeballs;
    private float width;
    private float height;
    private float baseSize; // In pixels.

    public IEnumerator Perform(float delay) {
        yield return new WaitForSeconds(delay);

        // Counts whole cells only; for example, a width of 1000 with a baseSize of 100 gives 10
        // columns.
        int horizontalCount = Mathf.FloorToInt(width / baseSize);
        int verticalCount = Mathf.FloorToInt(height / baseSize);
        // This centres the grid on zero. With 10 columns of 100, offsetX = (100 - 1000) / 2 =
        // -450, so the columns sit at -450, -350 … 450.
        float offsetX = (baseSize - horizontalCount * baseSize) / 2.0f;
        float offsetY = (baseSize - verticalCount * baseSize) / 2.0f;

        // Decide positions and scales of eyeballs.
        List<EyeballPlacement> placements = new List<EyeballPlacement>();
        for (int i = 0; i < verticalCount; i++) {
            for (int j = 0; j < horizontalCount; j++) {
                float eyeScale = 1f;
                // Only interior cells, not the first or last row or column, can grow; each has a
                // 25% chance of a scale between 1.5 and 2.0.
                if (i > 0 && i < verticalCount - 1 && j > 0 && j < horizontalCount - 1 && 
                    UnityEngine.Random.value < 0.25f) {
                    eyeScale = UnityEngine.Random.Range(1.5f, 2.0f);
                }
                placements.Add(new EyeballPlacement(j * baseSize + offsetX, i * baseSize + offsetY, eyeScale));
            }
        }

        // Make sure that big eyes aren't too close to each other.
        const float EPS = 1.25f;
        // Cells are scanned row by row, and shrinking an entry edits the shared list object. When
        // two big eyes are neighbours, the earlier one in scan order sees the later one still big
        // and is reset to 1, and the later one then finds no big neighbour and keeps its size. EPS
        // at 1.25 catches every enlarged scale, since those start at 1.5.
        for (int i = 0; i < verticalCount; i++) {
            for (int j = 0; j < horizontalCount; j++) {
                if (j > 0 && j < horizontalCount - 1 && i > 0 && i < verticalCount - 1) {
                    EyeballPlacement placement = placements[i * horizontalCount + j];
                    if (placement.scale > 1f) {
                        int[,] cells = FOV.SquareBorder(j, i, 1);
                        bool tooClose = false;
                        for (int k = 0, count = cells.GetLength(0); k < count; k++) {
                            int x = cells[k, 0];
                            int y = cells[k, 1];
                            if (x > 0 && x < horizontalCount - 1 && y > 0 && y < verticalCount - 1) {
                                EyeballPlacement p2 = placements[y * horizontalCount + x];
                                if (p2.scale > EPS) {
                                    tooClose = true;
                                    break;
                                }
                            }
                        }
                        if (tooClose) {
                            placement.scale = 1f;
                        }
                    }
                }
            }
        }

        eyeballs = new List<RectTransform>();
        // The chosen placement is later matched by reference, so exactly one entry is treated as
        // the first eye.
        EyeballPlacement firstEye = placements[UnityEngine.Random.Range(0, placements.Count)];

        foreach (EyeballPlacement placement in placements) {
            if (placement == firstEye) {
                // The first eye opens within the first interval. Every other eye opens after
                // firstEyeTime plus up to one interval, and about a quarter of them are never
                // created.
                StartCoroutine(PlaceEyeball(placement.position, placement.scale,
                    UnityEngine.Random.value * eyeOpeningInterval));
            } else if (UnityEngine.Random.value < 0.75f) {  // So not all eyes will be created at once.
                StartCoroutine(PlaceEyeball(placement.position, placement.scale,
                    firstEyeTime + UnityEngine.Random.value * eyeOpeningInterval));
            }
        }

        // Example: firstEyeTime 1, interval 2 and lookingTime 3 give 6 s, which is after the
        // latest possible spawn. FixStare runs at 6 s and Enlarge at 8 s.
        float fixDelay = firstEyeTime + eyeOpeningInterval + lookingTime;
        StartCoroutine(FixStare(fixDelay));
        StartCoroutine(Enlarge(fixDelay + 2f));
    }

    private IEnumerator PlaceEyeball(Vector3 position, float scale, float delay) {
        yield return new WaitForSeconds(delay);
        GameObject eye = Instantiate(eyeball, Vector3.zero, Quaternion.identity);
        RectTransform eyeTransform = eye.GetComponent<RectTransform>();
        eyeTransform.anchoredPosition = position;
        eyeTransform.transform.localScale = new Vector3(scale, scale, 1f);
        eyeTransform.transform.SetParent(transform, false);
        eyeballs.Add(eyeTransform);
    }

    // Make eyes uniformly moving to the center.
    private IEnumerator FixStare(float delay) {
        yield return new WaitForSeconds(delay);
        foreach (RectTransform eyeball in eyeballs) {
            eyeball.GetComponent<Image>().sprite = fixedEyeball;
            Destroy(eyeball.GetComponent<Animator>());
            // Each eye begins its pull after its own random delay of 1 to 2 s, so the eyes do not
            // all move together.
            StartCoroutine(Gravitate(1 + UnityEngine.Random.value, eyeball));
        }
    }

    private IEnumerator Gravitate(float delay, RectTransform eyeball) {
        yield return new WaitForSeconds(delay);
        Vector3 start = eyeball.transform.localPosition;
        // The steps run from 1 to N, so the curve is sampled at 1/N through 1; with N = 4 the
        // samples are 0.25, 0.5, 0.75 and 1. One step is taken per frame, and with N = 0 the eye
        // is destroyed at once.
        for (int step = 1; step <= eyeballPullSteps; step++) {
            eyeball.anchoredPosition = Vector3.Lerp(
                start, Vector3.zero, eyeballPull.Evaluate((float) step / eyeballPullSteps));
            yield return new WaitForEndOfFrame();
        }
        Destroy(eyeball.gameObject);
    }

    private IEnumerator Enlarge(float delay) {
        yield return new WaitForSeconds(delay);
        // Waits as many frames as one pull takes, counted from the latest moment a pull can start
        // (2 s after FixStare).
        for (int step = 1; step <= eyeballPullSteps; step++) {
            yield return new WaitForEndOfFrame();
        }

        onComplete.Invoke();
        GameObject level = GameObject.FindGameObjectWithTag("Level");
        if (level != null) {
            Destroy(level.gameObject);
        }

        Image image = GetComponent<Image>();
        // Runs for 100 frames while the curve is sampled at step / 50, so its input goes from 0.02
        // to 2.0. For example, step 50 reads the curve at 1.0. Only the alpha changes.
        for (int step = 1; step <= 100; step++) {
            image.color = new Color(image.color.r, image.color.g, image.color.b, flash.Evaluate(step / 50.0f));
            yield return new WaitForEndOfFrame();
        }
    }

    private void Start() {
        RectTransform rectTransform = GetComponent<RectTransform>();
        width = rectTransform.rect.width;
        height = rectTransform.rect.height;
        // A throwaway eye is created just to read its rect width as the grid cell size, then
        // destroyed.
        GameObject eye = Instantiate(eyeball, Vector3.zero, Quaternion.identity);
        RectTransform eyeTransform = eye.GetComponent<RectTransform>();
        baseSize = eyeTransform.rect.width;
        Destroy(eye.gameObject);
    }

    /// <summary>
    /// A class, not a struct, so setting scale during the spacing pass changes the entry held in
    /// the list.
    /// </summary>
    private class EyeballPlacement {
        public Vector3 position;
        public float scale;

        public EyeballPlacement(float x, float y, float scale) {
            position = new Vector3(x, y);
            this.scale = scale;
        }
    }
}
