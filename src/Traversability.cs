/*
 * Holds per-unit movement flags; both grids read greenStuff to let a unit cross green-stuff tiles.
 */
using UnityEngine;

public class Traversability : MonoBehaviour {
    public bool greenStuff;
    public bool outerWalls;
}
