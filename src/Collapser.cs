/*
 * Lays out child rectangles either stacked (collapsed) or fanned out (unfolded), animating between
 * the two layouts in timed steps. The panel's size grows to fit the fanned children. state blocks
 * a new animation while one runs, and Refresh reapplies the current layout at once. Positions
 * index children 0 to n−1, where n is the count of active children.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;

public class Collapser : MonoBehaviour {

	public float collapseTime;
	public float collapseSteps;
	public int collapsedDx;
	public int collapsedDy;
	public int collapsedItemLimit;
	public UnityEvent collapsed;

	public float unfoldTime;
	public int unfoldSteps;
	public int unfoldDx;
	public int unfoldDy;
	public UnityEvent unfolded;
	
	public static int STATE_COLLAPSED = 0;
	public static int STATE_UNFOLDED = 1;
	public static int STATE_CHANGING = 2;

	public bool isCollapsed = true;

	public AnimationCurve collapseCurve = AnimationCurve.Linear(0, 0, 1, 1);
	public AnimationCurve unfoldCurve = AnimationCurve.Linear(0, 0, 1, 1);

	private Transform cachedTransform;
	private RectTransform rectTransform;
	private Vector2 originalSize;

	private int state;

	void Awake() {
		cachedTransform = transform;
		rectTransform = GetComponent<RectTransform>();
		originalSize = rectTransform.sizeDelta;
		
		if(isCollapsed) {
			state = STATE_COLLAPSED;
		}
		else {
			state = STATE_UNFOLDED;
		}
	}
	
	public void UnfoldAnimated() {
		// Ignored mid-animation, when already unfolded, or with fewer than two children.
		if(state == STATE_CHANGING || state == STATE_UNFOLDED || cachedTransform.childCount < 2) return;
		
		state = STATE_CHANGING;
		StartCoroutine(UnfoldCoroutine());
	}

	public void CollapseAnimated() {
		if(state == STATE_CHANGING || state == STATE_COLLAPSED || cachedTransform.childCount < 2) return;
		
		state = STATE_CHANGING;
		StartCoroutine(CollapseCoroutine());
	}

	/// <summary>
	/// Child i goes to (unfoldDx, unfoldDy) × (n−1−i) × part. For n = 3, dx = 10, part = 1,
	/// children 2, 1, 0 land at x = 0, 10, 20.
	/// </summary>
	private void Unfold(float part) {
		int activeCount = ActiveChildren ();
		int i = activeCount-1;
		for(int count = 0; count < activeCount; i--) {
			Vector2 newPosition = new Vector2(unfoldDx*count*part, unfoldDy*count*part);
			cachedTransform.GetChild(i).GetComponent<RectTransform>().anchoredPosition = newPosition;
			count++;
		}
	}

	IEnumerator UnfoldCoroutine() {

		int activeChildren = ActiveChildren();
		float timePerStep = unfoldTime / unfoldSteps;
		// Runs steps+1 frames, evaluating the curve from 0 to 1 inclusive, each followed by a wait
		// of time/steps.
		for(int step = 0; step <= unfoldSteps; step++) {
			Unfold (unfoldCurve.Evaluate ((float)step / (float)unfoldSteps));
			yield return new WaitForSeconds(timePerStep);
		}
		// Widens by |dx × (n−1)|; e.g. size (100, 40), dx 10, n 3 gives (120, 40).
		rectTransform.sizeDelta = new Vector2(originalSize.x + Mathf.Abs(unfoldDx * (activeChildren - 1)), originalSize.y + Mathf.Abs(unfoldDy * (activeChildren - 1)));
		state = STATE_UNFOLDED;
		isCollapsed = false;
		unfolded.Invoke();
	}

	/// <summary>
	/// Only the last collapsedItemLimit children are offset. With limit 2 and n = 4, child 3 sits
	/// at 0, child 2 at one step, and children 1 and 0 at zero.
	/// </summary>
	private void Collapse(float part) {
		int activeCount = ActiveChildren ();
		int i = activeCount-1;
		for(int count = 0; i >= 0; i--) {
			Vector2 newPosition = Vector2.zero;
			if(count < collapsedItemLimit) {
				newPosition = new Vector2(collapsedDx * count * part, collapsedDy * count * part);
				count++;
			}
			cachedTransform.GetChild(i).GetComponent<RectTransform>().anchoredPosition = newPosition;
		}
	}

	IEnumerator CollapseCoroutine() {
		
		float timePerStep = collapseTime / collapseSteps;
		for(int step = 0; step <= collapseSteps; step++) {
			Collapse(collapseCurve.Evaluate(step/collapseSteps));
			yield return new WaitForSeconds(timePerStep);
		}
		rectTransform.sizeDelta = originalSize;
		state = STATE_COLLAPSED;
		isCollapsed = true;
		collapsed.Invoke();
	}

	public void Refresh() {
		int activeCount = ActiveChildren ();
		// Any other state, including mid-animation, takes the unfolded branch.
		if(state == STATE_COLLAPSED) {
			Collapse(1f);
			rectTransform.sizeDelta = originalSize;
			collapsed.Invoke();
			isCollapsed = true;
		}
		else {
			Unfold(1f);
			rectTransform.sizeDelta = new Vector2(originalSize.x + Mathf.Abs(unfoldDx * (activeCount-1)), originalSize.y + Mathf.Abs(unfoldDy * (activeCount-1)));
			unfolded.Invoke();
			isCollapsed = false;
		}
	}
	
	public Vector2 NextItemPosition() {
		return Vector2.zero;
	}

	private int ActiveChildren() {
		int j = 0;
		for(int i = 0; i < cachedTransform.childCount; i++) {
			if(cachedTransform.GetChild (i).gameObject.activeSelf) {
				j++;
			}
		}
		return j;
	}

}
