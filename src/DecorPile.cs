/*
 * Holds the decor on one tile and looks it up by DecorIndex position. It also shows or hides the
 * decor's sprites.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The decor on one tile.
/// </summary>
public class DecorPile {
	public int x;
	public int y;
	List<Decor> decor;

	public DecorPile(Vector3 position) {
		// The int cast truncates toward zero, so the tile is the position's whole part.
		x = (int)position.x;
		y = (int)position.y;
		decor = new List<Decor>();
	}

	public void Add(Decor d) {
		decor.Add(d);
	}

	public void Remove(Decor d) {
		decor.Remove(d);
	}

	public List<Decor> Decor() {
		return decor;
	}

	public bool Contains(int decorIndex) {
		foreach (Decor d in decor) {
			// Destroyed Unity objects compare equal to null and are skipped.
			if (d != null && d.index == decorIndex) {
				return true;
			}
		}
		return false;
	}

	public void SetVisible(bool on) {
		foreach (Decor d in decor) {
			if (d != null) {
				d.spriteRenderer.enabled = on;
			}
		}
	}
}
