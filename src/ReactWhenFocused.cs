using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System.Collections;
using Rewired;

/// <summary>
/// Provides a height of UI functionality but only
/// when the gameobj it's attached to is the currently
/// selected object, then it just invokes the respective
/// methods on keyboard input.
/// </summary>
public class ReactWhenFocused : MonoBehaviour {

    public UnityEvent onSubmit;
    public UnityEvent onCancel;

    private Player player;
    bool isBlocked;

    // Use this for initialization
    void Start () {
        player = ReInput.players.GetPlayer(0);
    }

    void OnEnable()
    {
        isBlocked = false;
    }
	
	// Update is called once per frame
	void Update () {
        // Reacts only while this object holds EventSystem focus.
        if (isBlocked || EventSystem.current.currentSelectedGameObject != this.gameObject)
        {
            return;
        }

        //"Select" for submit
        if (player.GetButtonDown(2) || player.GetButtonDown(10))
        {
            onSubmit.Invoke();

        }
        //"Cancel" for cancel
        else if (player.GetButtonDown(3))
        {
            onCancel.Invoke();
        }
    }

    IEnumerator Unblock()
    {
        yield return new WaitForEndOfFrame();
        isBlocked = false;
    }
}
