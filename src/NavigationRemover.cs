/*
 * Holds a LastInputPoller reference. Its enable, disable and wake methods have empty bodies.
 */
using UnityEngine;
using UnityEngine.UI;

public class NavigationRemover : MonoBehaviour
{
    public LastInputPoller lastInputPuller;

    void OnEnable()
    {
    }

    void OnDisable()
    {
    }

    void Awake()
    {
    }
}
