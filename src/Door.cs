using UnityEngine;

/// <summary>
/// A door on a room's doorway. The blocking flags live on the map tile under it.
/// </summary>
public class Door : MonoBehaviour {
	public TileMetaInfo tileMetaInfo;
	public bool isOpened;
	public Sprite openedState;
	public Sprite closedState;
}
