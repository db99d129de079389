using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class AnimationHelper : MonoBehaviour {

    // Fade in an UI element.
    public IEnumerator FadeIn( Image image, float time )
    {
        float timePile = 0.0f;
        Color start = new Color( image.color.r, image.color.g, image.color.b, 0 );
        Color end = new Color( image.color.r, image.color.g, image.color.b, 1 );
        // A time of zero or less divides by zero in the lerp; the last step may overshoot past 1,
        // and Lerp clamps it.
        while ( timePile <= time )
        {
            yield return new WaitForEndOfFrame();
            timePile += Time.deltaTime;
            image.color = Color.Lerp( start, end, timePile / time );
        }
    }

    // Fade out an UI element.
    public IEnumerator FadeOut( Image image, float time )
    {
        float timePile = 0.0f;
        Color start = image.color;
        Color end = new Color( image.color.r, image.color.g, image.color.b, 0 );
        while ( timePile <= time )
        {
            yield return new WaitForEndOfFrame();
            timePile += Time.deltaTime;
            image.color = Color.Lerp( start, end, timePile / time );
        }
    }

    // Move an UI element from point a to point b over the specified time
    // using the specified curve.
    public IEnumerator MoveFromTo( RectTransform rectTransform, Vector3 a, Vector3 b, float time, AnimationCurve curve )
    {
        float timePile = 0.0f;
        while ( timePile <= time )
        {
            yield return new WaitForEndOfFrame();
            timePile += Time.deltaTime;
            // The curve is sampled beyond 1 on the last frame when time overshoots, so it should
            // be defined there.
            rectTransform.anchoredPosition = Vector3.Lerp( a, b, curve.Evaluate( timePile / time ) );
        }
    }
    
    // Perform an action after defined interval.
    public IEnumerator DelayedAction( float time, System.Action action )
    {
        yield return new WaitForSeconds( time );
        action.Invoke();
    }
}
