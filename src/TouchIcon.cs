/*
 * Plays "Press" and "Release" animator triggers on a UI icon, setting each trigger from a
 * coroutine at the end of the current frame.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class TouchIcon : MonoBehaviour {
	public RectTransform rectTransform;
	private Animator animator;
	
    IEnumerator setTriggerEnumerator = null;

	// Use this for initialization
	void Awake () {
		rectTransform = GetComponent<RectTransform>();
		animator = GetComponent<Animator>();
	}
	
	public void Press () {
		SetTriggerNextFrame("Press");
	}
	public void Release () {
		SetTriggerNextFrame("Release");
	}
	
    void SetTriggerNextFrame(string trigger) {
        if(setTriggerEnumerator != null){
            StopCoroutine(setTriggerEnumerator);
            setTriggerEnumerator = null;
        }
        // StartCoroutine is only called while the object is active; otherwise the trigger is
        // dropped.
        if(gameObject.activeSelf){
            StartCoroutine(SetTriggerCoroutine(trigger));
        }
    }
	
	IEnumerator SetTriggerCoroutine (string trigger) {
		// Waits until the frame ends before setting the trigger.
		yield return new WaitForEndOfFrame();
		animator.SetTrigger(trigger);
    }
}
