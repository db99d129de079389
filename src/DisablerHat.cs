/*
 * Shows or hides this object's first child as a menu layer, with isOn true meaning hidden. The
 * Toggle overloads store a layer or a selection to return to and then flip the state. Both are
 * used and cleared only the next time this layer is hidden.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class DisablerHat : MonoBehaviour
{
	public bool isOn;
	public UnityEvent onShow;
	public UnityEvent onHide;

	GameObject container;
	DisablerHat previousLayer;
	GameObject previouslySelected;

	void Awake()
	{
		if(container == null)
		{
			container = transform.GetChild(0).gameObject;
		}
	}

	public void PutOn(bool on)
	{
		if (isOn == on)
			return;

		if (container == null)
		{
			container = transform.GetChild(0).gameObject;
		}

		isOn = on;

		if (isOn)
		{
			// Selection is cleared before hiding so focus isn't left on a deactivated control; a
			// stored previouslySelected then takes it back.
			EventSystem.current.SetSelectedGameObject(null);

			container.SetActive(false);
			onHide.Invoke();

			if (previousLayer != null)
			{
				previousLayer.Toggle();
				previousLayer = null;
			}

			if (previouslySelected != null)
			{
				EventSystem.current.SetSelectedGameObject(previouslySelected);
				previouslySelected = null;
			}
		}
		else
		{
			container.SetActive(true);
			onShow.Invoke();
		}
	}

	public void Toggle()
	{
		PutOn(!isOn);
	}

	public void Toggle(DisablerHat previousLayer)
	{
		this.previousLayer = previousLayer;
		PutOn(!isOn);
	}

	public void Toggle(GameObject previouslySelected)
	{
		this.previouslySelected = previouslySelected;
		PutOn(!isOn);
	}
}
