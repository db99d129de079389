using UnityEngine;

/// <summary>
/// Stairs to another floor. Direction -1 leads up to destination index-1, +1 down to index+1;
/// destinationStairs indexes the target floor's stairsList.
/// </summary>
public class Stairs : MonoBehaviour {
	public TileMetaInfo tileMetaInfo;
	public int direction;
	public int destination;
	public int destinationStairs;
	public Sprite destroyedSprite;
	public bool areDestroyed;
}
