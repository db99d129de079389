/*
 * Holds the pick-up and drop sound clips for an item that can be taken.
 */
using UnityEngine;
using UnityEngine.Events;

public class Takable : MonoBehaviour
{
    public AudioClip pickUpSfx;
    public AudioClip dropSfx;
}
