/*
 * Shows the indicator while the "ability points" event reports more than zero points, and hides it
 * otherwise.
 */
using UnityEngine;

public class UnspentPointsIndicator : MonoBehaviour {

    public GameObject indicator;

    private void OnEnable()
    {
        EventManager.StartListeningOneArg( "ability points", Indicate);
    }

    private void OnDisable()
    {
        EventManager.StopListeningOneArg( "ability points", Indicate );
    }

    private void Indicate(object pointsObject)
    {
        // The payload must be a boxed int; unboxing any other type throws.
        int points = (int)pointsObject;
        indicator.SetActive( points > 0 );
    }
}
