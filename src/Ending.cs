/*
 * Colours one row of the endings list and, for the highlighted row, pulses its icon in a repeating
 * scale animation driven by a curve.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Ending : MonoBehaviour {
    public static int NORMAL = 0;
    public static int EASY = 1;

    public Text number;
    public Image icon;
    public Text nickname;
    public Text comments;
    public Text date;

    public Color lostColor;
    public Color wonColor;
    public Color easyColor;

    public float iconScale;
    public AnimationCurve iconScaleCurve;
    public float iconScaleTime;
    public float iconScaleRest;

    /// <summary>
    /// Applies the win or loss colour to every text field and starts the icon pulse, which keeps
    /// looping while the object stays active.
    /// </summary>
    public void SetSelected (bool won) {
        var c = won ? wonColor : lostColor;
        number.color = c;
        nickname.color = c;
        comments.color = c;
        date.color = c;

        StartCoroutine (AnimateIcon ());
    }

    /// <summary>
    /// Any state other than EASY, NORMAL included, falls back to white.
    /// </summary>
    public void SetColored (int state) {
        var c = Color.white;
        if (state == EASY) {
            c = easyColor;
        }

        number.color = c;
        nickname.color = c;
        comments.color = c;
        date.color = c;
    }

    /// <summary>
    /// scale1 is captured once, so every cycle interpolates from the starting scale toward
    /// iconScale; with iconScaleTime 0.5, at time 0.25 the curve is read at 0.5, and Lerp clamps
    /// the result between the two scales.
    /// </summary>
    IEnumerator AnimateIcon () {
        var scale1 = icon.rectTransform.localScale;
        var scale2 = new Vector3 (iconScale, iconScale, 1);

        while (true) {
            var time = 0f;
            while (time <= iconScaleTime) {
                yield return new WaitForEndOfFrame ();

                time += Time.deltaTime;
                var t = iconScaleCurve.Evaluate (time / iconScaleTime);
                icon.rectTransform.localScale = Vector3.Lerp (scale1, scale2, t);
            }

            yield return new WaitForSeconds (iconScaleRest);
        }
    }
}
