/*
 * Animates the Outline on the same object in endless rounds. After startDelay, each round picks a
 * random direction. It then steps the outline offset along that direction, scaled by changeCurve,
 * and blends its colour from the Start-time colour toward endColor by radiusCurve. Finally it
 * waits roundDelay before the next round.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections;

[RequireComponent(typeof(Outline))]
public class CircularOutline : MonoBehaviour {

    public float radius;
    public AnimationCurve radiusCurve;
    public AnimationCurve changeCurve;
    public Color endColor;
    public float startDelay;
    public float roundDelay;
    public float time;
    public float steps;

    private Outline outline;
    private Color initColor;
    // Use this for initialization
    void Start () {
        outline = GetComponent<Outline>();

        initColor = outline.effectColor;
        StartCoroutine(Rotate());
    }

    IEnumerator Rotate()
    {
        yield return new WaitForSeconds(startDelay);

        while (true)
        {
            // Each step waits time/steps seconds, so with time 1 and steps 4 a round takes about
            // one second before roundDelay.
            float rest = time / steps;

            float angle = Random.value * 2 * Mathf.PI;
            float newX = radius * Mathf.Cos(angle);
            float newY = radius * Mathf.Sin(angle);
            for (int i = 1; i <= steps; i++)
            {
                // i runs from 1 to steps, so both curves are sampled at 1/steps up to 1 and never
                // at 0; with steps 4 that is 0.25, 0.5, 0.75 and 1.
                float temp = changeCurve.Evaluate(i / steps);
                outline.effectColor = Color.Lerp(initColor, endColor, radiusCurve.Evaluate(i / steps));
                outline.effectDistance = new Vector2(newX * temp, newY * temp);
                
                yield return new WaitForSeconds(rest);
            }
            yield return new WaitForSeconds(roundDelay);
        }
    }

}
