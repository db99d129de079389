/*
 * Animates a slider toward a stat's current-to-maximum ratio whenever the event named in
 * listeningFor delivers a Stat, then writes "current/maximum" into textRepresentation. Each change
 * starts a new coroutine from the slider's present value.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StatsBar : MonoBehaviour
{
	public string listeningFor;
	public float changeTime;
	public float changeSteps;
	public AnimationCurve changeCurve;

	public Text textRepresentation;

	private Slider slider;


	private void OnEnable()
	{
		EventManager.StartListeningOneArg(listeningFor, StatListener);
	}

	private void OnDisable()
	{
		EventManager.StopListeningOneArg(listeningFor, StatListener);
	}

	private void StatListener(object statObject)
	{
		var stat = (Stat)statObject;
 		StartCoroutine(ChangeTo(stat));
	}

	IEnumerator ChangeTo(Stat stat)
	{
		float toValue = (float)stat.currentValue / (float)stat.maximumValue;;
		// changeSteps is a float, so step / changeSteps is real division: with changeTime 0.5 and
		// changeSteps 5, the curve is sampled at 0.2, 0.4 and so on up to 1.0, 0.1 seconds apart.
		float dt = changeTime / changeSteps;
		float fromValue = slider.value;
		float valueDiff = toValue - fromValue;
		for (int step = 1; step <= changeSteps; step++)
		{
			float part = changeCurve.Evaluate(step / changeSteps);
			slider.value = fromValue + valueDiff * part;
			yield return new WaitForSeconds(dt);
		}

		textRepresentation.text = stat.currentValue + "/" + stat.maximumValue;
	}

	private void Awake()
	{
		slider = GetComponent<Slider>();
	}
}
