/*
 * Calls PutOn(true) on its DisablerHat in Awake, before any Start method runs.
 */
using UnityEngine;
using UnityEngine.UI;
using Rewired;


public class InputHint : MonoBehaviour
{
    public DisablerHat disablerHat;
    public RectTransform rectTransform;

    Player player;
    Vector3 originalPosition;

    void Awake()
    {
        disablerHat.PutOn(true);
    }
}
