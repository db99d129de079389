using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Attaches to the parent scroll view object.
/// </summary>
[RequireComponent(typeof(ScrollViewExtension))]
public class ScrollToHighlighted : MonoBehaviour {

	public void Update () {
	}
}
