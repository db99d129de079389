/*
 * Keeps a per-tile visibility grid that is re-marked instead of cleared. Each Calculate bumps id
 * and passes it, with fovMap, to ShadowCast, so the code treats a tile as visible when its cell
 * equals the current id. SetMap must run first: it sizes the grid to the map and resets id. InFov
 * and FindVisibleSpace read the grid against id, and optional debug markers are spawned over the
 * visible square around the owner.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class FOV : MonoBehaviour
{
	public static int DEFAULT = 7;

	/// <summary>
	/// Four 2x2 matrices, one per side of a square. SquareBorder uses row 0 as the step along the
	/// side and row 1 as the offset out to that side.
	/// </summary>
	private static int[,,] km = { {{1,0}, {0,1}}, {{0,1}, {-1,0}}, {{-1,0}, {0,-1}}, {{0,-1}, {1,0}} };

	public int size = DEFAULT; 
	public int id;
	public int[,] fovMap;

	public bool showDebugInfo;
	public GameObject debugSymbol;
	private GameObject[] debugSymbolArray;

	public void SetMap(TileMetaInfo[,] map) {
		this.id = 0;
		int height = map.GetLength(0);
		int width = map.GetLength(1);
		this.fovMap = new int[height, width];
		for(int y=0; y < height; y++) {
			for(int x=0; x < width; x++) {
				this.fovMap[y, x] = 0;
			}
		}
		this.debugSymbolArray = new GameObject[0];
	}

	public void Calculate(TileMetaInfo[,] map) {
		// Raising id makes every older mark stale without touching the array, because earlier
		// passes wrote smaller ids.
		this.id ++;
		// The origin truncates the world position, so one world unit is one tile.
		int originX = (int)transform.position.x;
		int originY = (int)transform.position.y;
		
		ShadowCast.ComputeVisibility(originX, originY, size, fovMap, id, map);


		if (showDebugInfo) {
			int height = map.GetLength(0);
			int width  = map.GetLength(1);


			//clear existing highlight squares
			for(int i=0; i<this.debugSymbolArray.Length; i++){
				Destroy(debugSymbolArray[i].gameObject);
			}

			//create debug highlight squares
			//count visible blocks inside array bounds
			int numVisible = 0;
			// Two passes over the (2*size+1)^2 window: the first counts matching cells so the
			// array is sized exactly, the second fills it. Both passes must apply the same bounds
			// and id checks, or debugIndex would run past the end.
			for (int x = -this.size; x <= this.size; x++) {
				for (int y = -this.size; y <= this.size; y++) {
					int currX = x + originX;
					int currY = y + originY;
					if (currX < 0 || currX >= width || currY < 0 || currY >= height) {
						continue;
					}
					if (this.fovMap[currY, currX] == this.id){
						numVisible ++;
					}
				}
			}
			this.debugSymbolArray = new GameObject[numVisible];
			int debugIndex = 0;
			for (int x = -this.size; x <= this.size; x++) {
				for (int y = -this.size; y <= this.size; y++) {
					int currX = x + originX;
					int currY = y + originY;
					if (currX < 0 || currX >= width || currY < 0 || currY >= height) {
						continue;
					}
					if (this.fovMap[currY, currX] == this.id){
						this.debugSymbolArray[debugIndex++] = Instantiate(this.debugSymbol, new Vector3(((float)currX), ((float)currY), 0.0f), Quaternion.identity);
					}
				}
			}
		}


	}

	public bool InFov(Vector3 pos) {
		// There is no bounds check, so a position outside the grid throws.
		return fovMap[(int)pos.y, (int)pos.x] == id;
	}


	/// <summary>
	/// Returns size*8 points forming the square ring at Chebyshev distance size. Each side
	/// contributes 2*size points, from -size+1 to size, so corners are not repeated. Example for
	/// size 1 at (0,0): (0,1),(1,1), then (1,0),(1,-1), then (0,-1),(-1,-1), then (-1,0),(-1,1).
	/// </summary>
	static public int[,] SquareBorder(int x, int y, int size) {
		int numDots = size * 8;
		int[,] dots = new int[numDots, 2];
		int k = 0;
		for (int i = 0; i < 4; i++) {
			int mu = km[i, 0, 0];
			int mv = km[i, 0, 1];
			int mx = km[i, 1, 0];
			int my = km[i, 1, 1];

			int start = size == 0 ? - size : - size + 1;
			for (int lv = start; lv <= size; lv++) {
				dots[k, 0] = x + lv*mu + size*mv;
				dots[k, 1] = y + lv*mx + size*my;
				k++;
			}
		}
		return dots;
	}

	/// <summary>
	/// Collects tiles in the window that are inside the grid, marked with the current id,
	/// traversable in level.mapLayer, and accepted by checker. They are returned nearest first.
	/// </summary>
	public List<Vector3> FindVisibleSpace(Level level, CheckLocation checker) {
		int originX = (int)transform.position.x;
		int originY = (int)transform.position.y;
		int height = fovMap.GetLength(0);
		int width  = fovMap.GetLength(1);
		List<Vector3> places = new List<Vector3>();
		// One Vec2d is reused for every checker call, and only the Vector3 produced by ToVector3
		// is stored.
		Vec2d v = new Vec2d();
        for (int x = -this.size; x <= this.size; x++)
        {
            for (int y = -this.size; y <= this.size; y++)
			{
					int currX = x + originX;
					int currY = y + originY;
					if (currX < 0 || currX >= width || currY < 0 || currY >= height) {
						continue;
					}
					if (this.fovMap[currY, currX] != this.id) {
						continue;
					}
					if (level.mapLayer[currY, currX] == null || !level.mapLayer[currY, currX].traversable) {
						continue;
					}
					v.x = currX;
					v.y = currY;
					if (checker(v)) {
	                   	places.Add(v.ToVector3());
					}
			}
		}
		// Sorts by Euclidean distance from the owner's position, recomputed in each comparison.
		places.Sort((a,b) => Vector3.Distance(this.transform.position, a).CompareTo(Vector3.Distance(this.transform.position, b)));
		return places;
	}


}
