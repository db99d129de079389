using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// Random-choice animation: walks a highlight across unlocked grid cells and finishes on the chosen
/// yokai before the level loads.
/// </summary>
public class Roulette : MonoBehaviour
{
	public Button[] disabledButtons;
	public int cols;
	public Color activeColor;
	public Color nonActiveColor;
	public Vector3 activeScale;
	public int steps;
	public Material disabledMaterial;
	public DisablerHat gameModeSelection;
	public float transitionDelay;
	public AnimationCurve curve;

	private List<Image> buttonImages;
	private List<RectTransform> buttonRects;
	private List<int> unlockedIndices;
	private Dictionary<int, Dictionary<int, int>> distances;

	public void Spin(int index) {
		gameModeSelection.PutOn(true);
		buttonRects = new List<RectTransform>();

		foreach (var button in disabledButtons) {
			button.interactable = false;
		}

		// Reads the buttons built by YokaiList on the same object, so MakeList must have run
		// first.
		buttonImages = GetComponent<YokaiList>().buttonImages;
		foreach(var buttonImage in buttonImages) {
			buttonImage.GetComponent<Button>().enabled = false;
			buttonRects.Add(buttonImage.GetComponent<RectTransform>());
		}

		// The last is the one reserved for random
		var lastIndex = buttonImages.Count - 1;
		buttonImages[lastIndex].sprite = YokaiIndex.yokai[lastIndex].icon;
		buttonImages[lastIndex].GetComponent<Animator>().enabled = false;
		buttonImages[lastIndex].GetComponent<Button>().enabled = true;
		buttonImages[lastIndex].GetComponent<Button>().interactable = false;
		
		unlockedIndices = new List<int>();
		// Only visible cells without the disabled material can be visited; the random cell is
		// excluded.
		for (var i = 0; i < lastIndex; i++) {
			if (buttonImages[i].IsActive() && buttonImages[i].material != disabledMaterial) {
				unlockedIndices.Add(i);
			}
		}

		distances = new Dictionary<int, Dictionary<int, int>>();
		// We calculate the minimum distances between all pairs and save them in a table:
		foreach (var startingIndex in unlockedIndices) {
			var dict = new Dictionary<int, int>();
			foreach (var index2 in unlockedIndices) {
				if (startingIndex == index2) {
					dict.Add(index2, 0);
					continue;
				}
				// Index to grid position with cols columns, for example index 9 with cols 4 gives
				// row 2 and col 1; squared distance is kept, so 9 to 0 gives 4+1=5.
				var row = startingIndex / cols;
				var col = startingIndex - row * cols;
				var row2 = index2 / cols;
				var col2 = index2 - row2 * cols;
				var rDistance = row - row2;
				var cDistance = col - col2;
				dict.Add(index2, rDistance * rDistance + cDistance * cDistance);
			}
			distances.Add(startingIndex, dict);
		}
		
		// The path starts at the target and grows outward, then is reversed so the walk ends on
		// the target.
		var path = MakePath(index, steps);
		path.Reverse();
		StartCoroutine(FollowPath(path));
	}

	/// <summary>
	/// Each step moves to a random nearest cell other than the current or previous one, widening
	/// the search distance when none qualify. When no cell qualifies at any distance, the walk
	/// steps back to the previous cell.
	/// </summary>
	List<int> MakePath(int startingIndex, int steps) {
		var path = new List<int>();
		var current = startingIndex;
		var previous = current;
		path.Add(current);
		for (var i = 0; i < steps; i++) {
			int next = -1;
			var dict = distances[current];
			var min = 1000;
			var prevMin = 0;
			while (next < 0) {
				foreach(var entry in dict) {
					if (entry.Key != current && entry.Value < min && entry.Value > prevMin) {
						// We don't want any repetitions
						min = entry.Value;
					}
				}
				var candidates = new List<int>();
				foreach (var entry in dict) {
					if (entry.Key != current && entry.Key != previous && entry.Value == min) {
						candidates.Add(entry.Key);
					}
				}
				if (candidates.Count == 0 && min == 1000) {
					// Nothing left at any distance, go back to the previous cell
					next = previous;
				} else if (candidates.Count == 0) {
					// No candidate found, consider the next larger distance
					prevMin = min;
					min = 1000;
				} else {
					next = candidates[UnityEngine.Random.Range(0, candidates.Count)];
				}
			}
			previous = current;
			current = next;
			path.Add(current);
		}
		return path;
	}

	IEnumerator FollowPath(List<int> path) {
		var last = path[path.Count - 1];
		for (var i = 0; i < path.Count; i++) {
			var step = path[i];
			buttonImages[step].color = activeColor;
			if (i < path.Count - 1) {
				// don't delay last step
				yield return new WaitForSeconds(curve.Evaluate((float)(i + 1) / (float)path.Count));

				buttonImages[step].color = nonActiveColor;
			}
		}
		// Make last step active
		buttonImages[last].GetComponent<Animator>().enabled = true;
		yield return new WaitForSeconds(transitionDelay);
		LoadingScreen.LoadLevel("InGameScene");
	}
}
