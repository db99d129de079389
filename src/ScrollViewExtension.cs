/*
 * Scrolls a vertical scroll view so that a chosen child of content sits centered, animated along
 * scrollCurve over scrollTime. Both ScrollToItem overloads stop any running scroll first, so only
 * one animation moves content at a time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ScrollViewExtension : MonoBehaviour 
{
	public RectTransform content;

	public AnimationCurve scrollCurve;
	public float scrollTime;

	public void ScrollToItem(int itemIndex)
	{
		StopAllCoroutines();
		StartCoroutine(ScrollCoroutine(content.transform.GetChild(itemIndex).GetComponent<RectTransform>()));
	}

	public void ScrollToItem(GameObject item)
	{
		// Climbs from a nested object to its ancestor that is a direct child of content; an object
		// outside content reaches the root and is ignored.
		while (item.transform.parent != null && item.transform.parent != content.transform)
		{
			item = item.transform.parent.gameObject;
		}
		if (item.transform.parent == null) return;
		StopAllCoroutines();
		StartCoroutine(ScrollCoroutine(item.GetComponent<RectTransform>()));
	}

	public void ScrollToTheTop()
	{
		content.transform.localPosition = Vector3.zero;
	}

	IEnumerator ScrollCoroutine(RectTransform item)
	{
		yield return new WaitForEndOfFrame();
		float height = GetComponent<RectTransform>().rect.height;
		float itemHeight = item.sizeDelta.y;
		// The offset centers the item and is clamped between 0 and the content's overflow: a
		// 400-high view, a 100-high item at y -500 and 1000-high content give 500 - 150 = 350,
		// within 0 to 600.
		float centerY = (height - itemHeight) / 2;
		var idealScrollDistance = -item.anchoredPosition.y - centerY;
		var maxScrollDistance = content.sizeDelta.y - height;
		var scrollDistance = Mathf.Min(idealScrollDistance, maxScrollDistance);
		float cappedScrollDistance = Mathf.Max(0, scrollDistance);
		Vector3 start = content.transform.localPosition;
		Vector3 finish = new Vector3(start.x, cappedScrollDistance);

		float time = 0;
		// The last step can pass scrollTime, so the curve may be evaluated slightly beyond 1.
		while (time <= scrollTime)
		{
			yield return new WaitForEndOfFrame();
			time += Time.deltaTime;
			content.transform.localPosition = Vector3.Lerp(start, finish, scrollCurve.Evaluate(time / scrollTime));
		}
	}

	void InstantScroll(RectTransform item)
	{
		float height = GetComponent<RectTransform>().rect.height;
		float itemHeight = item.sizeDelta.y;
		float centerY = (height - itemHeight) / 2;
		var idealScrollDistance = -item.anchoredPosition.y - centerY;
		var maxScrollDistance = content.sizeDelta.y - height;
		var scrollDistance = Mathf.Min(idealScrollDistance, maxScrollDistance);
		float cappedScrollDistance = Mathf.Max(0, scrollDistance);
		Vector3 finish = new Vector3(0, cappedScrollDistance);
		content.transform.localPosition = finish;
	}
}
