using UnityEngine;

/// <summary>
/// The tile set of a depth band: floor and wall tiles for LevelGenerator, and the door for World.
/// </summary>
public class Biome : MonoBehaviour {
	public GameObject floor;
	public GameObject wall;
	public GameObject door;
}
