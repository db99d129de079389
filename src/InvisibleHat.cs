/*
 * Hides this object by making its CanvasGroup transparent and click-through when isOn is true,
 * leaving interactable untouched. Awake applies the inspector value, so onHide or onShow already
 * fires at startup.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class InvisibleHat : MonoBehaviour
{
	public bool isOn;
	public UnityEvent onShow;
	public UnityEvent onHide;

	CanvasGroup canvasGroup;

	void Awake()
	{
		canvasGroup = GetComponent<CanvasGroup>();

		PutOn(isOn);
	}

	public void PutOn(bool on)
	{
		isOn = on;

		if (isOn)
		{
			canvasGroup.alpha = 0.0f;
			canvasGroup.blocksRaycasts = false;
			onHide.Invoke();
		}
		else
		{
			canvasGroup.alpha = 1.0f;
			canvasGroup.blocksRaycasts = true;
			onShow.Invoke();
		}
	}

	public void Toggle()
	{
		PutOn(!isOn);
	}
}
