/*
 * Fades a CanvasGroup out when any event named in hatOnEvents fires and back in on any of
 * hatOffEvents, with isOn true meaning hidden. isOn flips as soon as a transition begins, so
 * repeated events are ignored, while PutOn applies the final interactable and raycast flags only
 * at the end. A new transition stops a running one and fades from the current alpha.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;


public class InvisibleTopHat : MonoBehaviour
{
	public bool isOn;

	[Space(10)]

	public string[] hatOnEvents;
	public string[] hatOffEvents;
	public float toOnDelay;
	public float toOnTime;
	public float toOffDelay;
	public float toOffTime;
	public int steps;

	public UnityEvent onShow;
	public UnityEvent onHide;

	CanvasGroup canvasGroup;
	IEnumerator coroutine;

	void OnEnable()
	{
		for(int i = 0; i < hatOnEvents.Length; i ++)
			EventManager.StartListeningNoArgs(hatOnEvents[i], TransitionOn);

		for(int i = 0; i < hatOffEvents.Length; i ++)
			EventManager.StartListening(hatOffEvents[i], TransitionOff);
	}

	void OnDisable()
	{
		for(int i = 0; i < hatOnEvents.Length; i ++)
			EventManager.StopListeningNoArgs(hatOnEvents[i], TransitionOn);

		for(int i = 0; i < hatOffEvents.Length; i ++)
			EventManager.StopListening(hatOffEvents[i], TransitionOff);
	}

	void Awake()
	{
		canvasGroup = GetComponent<CanvasGroup>();

		PutOn(isOn);
	}

	public void PutOn(bool on)
	{
		// Without a CanvasGroup, PutOn does nothing, not even setting isOn.
		if (canvasGroup == null) return;

		isOn = on;

		if (isOn)
		{
			canvasGroup.alpha = 0.0f;
			canvasGroup.interactable = false;
			canvasGroup.blocksRaycasts = false;
			onHide.Invoke();
		}
		else
		{
			canvasGroup.alpha = 1.0f;
			canvasGroup.interactable = true;
			canvasGroup.blocksRaycasts = true;
		}
	}

	public void TransitionOn()
	{
		if(!isOn)
		{
			if (coroutine != null)
				StopCoroutine(coroutine);

			isOn = true;
			coroutine = Transition(true, toOnDelay, toOnTime, 0.0f);
			StartCoroutine(coroutine);
		}
	}

	public void TransitionOff(Dictionary<string, object> dataContainer)
	{
		if(isOn)
		{
			// PutOn(false) doesn't raise onShow, so it is raised here as the fade-in starts.
			onShow.Invoke();

			if (coroutine != null)
				StopCoroutine(coroutine);

			isOn = false;
			coroutine = Transition(false, toOffDelay, toOffTime, 1.0f);
			StartCoroutine(coroutine);
		}
	}

	IEnumerator Transition(bool on, float delay, float time, float alpha)
	{
		yield return new WaitForSeconds(delay);

		// Linear steps: with steps 4 and time 1, fading from 1 to 0 sets 0.75, 0.5, 0.25 and then
		// 0, waiting 0.25 s after each.
		float timePerStep = time / steps;
		float startAlpha = canvasGroup.alpha;
		float alphaDiff = alpha - startAlpha;

		for (int step = 1; step <= steps; step ++)
		{
			canvasGroup.alpha = startAlpha + ((float)step / steps) * alphaDiff;
			yield return new WaitForSeconds(timePerStep);
		}

		PutOn(on);
		coroutine = null;
	}
}
