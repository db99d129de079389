/*
 * Plays an intro line on a progress bar. After Commence's delay the label text is typed out, then
 * the bar fills, then output appears and onComplete fires, with each stage starting the next
 * coroutine when it ends. ClearCoroutine is the exit: it fades the texts and slides the bar away,
 * and since it is a public IEnumerator the caller must run it with StartCoroutine.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.Events;

public class IntroOperation : MonoBehaviour
{
	public Color typingColor;
	public Color finishedColor;
	public Text output;
	public UnityEvent onComplete;
	public Image fill;
	public AnimationCurve exitCurve;
	public float exitX;
	public int exitSteps;

	Slider progressBar;
	Text label;
	string labelContents;

	void Awake()
	{
		progressBar = GetComponent<Slider>();
		label = GetComponentInChildren<Text>();
	}

	void Start()
	{
		output.gameObject.SetActive(false);
	}

	public void Commence(float delay)
	{
		StartCoroutine(CommenceCoroutine(delay));
	}

	IEnumerator CommenceCoroutine(float delay)
	{
		yield return new WaitForSeconds(delay);
		label.color = typingColor;
		// The label's current text is stored and cleared so it can be revealed one character at a
		// time.
		labelContents = label.text;
		label.text = string.Empty;

		StartCoroutine(TypeOutText(0.05f));
	}

	IEnumerator TypeOutText(float timePerSymbol)
	{
		int len = labelContents.Length;

		// Starting at 1 shows the first character at once; a 20-character label takes about a
		// second at 0.05 s per character.
		for(int i = 1; i <= len; i ++)
		{
			label.text = labelContents.Substring(0, i);
			yield return new WaitForSeconds(timePerSymbol);
		}

		StartCoroutine(FillProgressBar());
	}

	IEnumerator FillProgressBar()
	{
		// One step per frame, from 0.00 to 0.99 over 100 frames, then snapped to 1.
		for(int i = 0; i < 100; i ++)
		{
			progressBar.value = i / 100.0f;
			yield return new WaitForEndOfFrame();
		}

		progressBar.value = 1.0f;

		progressBar.GetComponentInChildren<Text>().color = finishedColor;

		yield return new WaitForSeconds(0.5f);

		output.gameObject.SetActive(true);
		onComplete.Invoke();
	}

	public IEnumerator ClearCoroutine()
	{
		Color labelColorA = label.color;
		Color labelColorB = new Color(label.color.r, label.color.g, label.color.b, 0.0f);

		Color outputColorA = output.color;
		Color outputColorB = new Color(output.color.r, output.color.g, output.color.b, 0.0f);

		// Eleven steps, with i/10 going from 0 to 1, so both texts end fully transparent.
		for (int i = 0; i <= 10; i ++)
		{
			label.color = Color.Lerp(labelColorA, labelColorB, (float)i / 10.0f);
			output.color = Color.Lerp(outputColorA, outputColorB, (float)i / 10.0f);
			yield return new WaitForSeconds(0.01f);
		}

		yield return new WaitForEndOfFrame();

		RectTransform pbRect = progressBar.GetComponent<RectTransform>();

		Vector3 posA = pbRect.localPosition;
		Vector3 posB = new Vector3(posA.x + exitX, posA.y, 0.0f);

		// exitCurve maps step progress to movement: with exitSteps 10 it is sampled at 0, 0.1 … 1,
		// one frame each.
		for (int i = 0; i <= exitSteps; i ++)
		{
			float eval = exitCurve.Evaluate((float)i / (float)exitSteps);
			pbRect.localPosition = Vector3.Lerp(posA, posB, eval);
			yield return new WaitForEndOfFrame();
		}

		progressBar.gameObject.SetActive(false);
	}
}
