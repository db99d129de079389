using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A room or hallway cell with its portals: the floor tiles inside the cell where a connection
/// enters it.
/// </summary>
public class TileCell {
	public Cell cell;
	public List<Vector3> portals;

	public TileCell(Cell cell) {
		this.cell = cell;
		portals = new List<Vector3>();
	}
}
