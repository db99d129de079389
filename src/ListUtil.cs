/*
 * Shuffles a list in place with Fisher–Yates, drawing each swap index from Unity's random range, 0
 * to n inclusive.
 */
using System;
using System.Collections.Generic;
using Random=System.Random;

public class ListUtil {
	public ListUtil () {}
	
	public void Shuffle<T> (List<T> list)  {
		int n = list.Count;
		while (n > 1) {
			n--;
				int k = UnityEngine.Random.Range (0, n + 1);
			T value = list[k];
			list[k] = list[n];
			list[n] = value;
		}
	}
}
