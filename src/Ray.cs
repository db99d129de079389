using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Cuts or bounces a line of cells against the map: its borders, void, blocking tiles and actors.
/// </summary>
public class Ray {
	public ArrayUtil arrayUtil = new ArrayUtil();

	int left;
	int bottom;
	int right;
	int top;

	// Right and top are exclusive.
	public void SetBorders(int left, int bottom, int right, int top) {
		this.left = left;
		this.bottom = bottom;
		this.right = right;
		this.top = top;
	}

	/// <summary>
	/// Keeps the line up to and including the first cell that blocks walking, or shots when
	/// shooting. It ends before a cell off the borders or on void.
	/// </summary>
	public Vector2[] Restrict(Vector2[] line, TileMetaInfo[,] map, bool shooting) {
		List<Vector2> result = new List<Vector2>();
		foreach (Vector2 point in line) {
			int x = (int)point.x;
			int y = (int)point.y;
			if (!OnMap(map, x, y)) {
				break;
			}
			result.Add(point);
			if (Blocks(map[y, x], shooting)) {
				break;
			}
		}
		return result.ToArray();
	}

	/// <summary>
	/// Follows the line's steps from its first cell for at most range cells, the first included.
	/// A step into a blocking cell mirrors the blocked axis (both at a corner), and the line goes
	/// on from there; it ends if the mirrored step is blocked too.
	/// </summary>
	public Vector2[] Reflect(int range, Vector2[] line, TileMetaInfo[,] map, bool shooting) {
		List<Vector2> result = new List<Vector2>();
		int x = (int)line[0].x;
		int y = (int)line[0].y;
		result.Add(line[0]);
		int flipX = 1;
		int flipY = 1;
		for (int i = 1; i < line.Length && result.Count < range; i++) {
			int dx = ((int)line[i].x - (int)line[i-1].x) * flipX;
			int dy = ((int)line[i].y - (int)line[i-1].y) * flipY;
			if (!IsOpen(map, x + dx, y + dy, shooting)) {
				bool blockedX = dx != 0 && !IsOpen(map, x + dx, y, shooting);
				bool blockedY = dy != 0 && !IsOpen(map, x, y + dy, shooting);
				if (!blockedX && !blockedY) {
					blockedX = true;
					blockedY = true;
				}
				if (blockedX) {
					flipX = -flipX;
					dx = -dx;
				}
				if (blockedY) {
					flipY = -flipY;
					dy = -dy;
				}
				if (!IsOpen(map, x + dx, y + dy, shooting)) {
					break;
				}
			}
			x += dx;
			y += dy;
			result.Add(new Vector2(x, y));
		}
		return result.ToArray();
	}

	/// <summary>
	/// Cuts the trajectory before its first cell that holds an actor.
	/// </summary>
	public Vector2[] RestrictWithActors(Vector2[] trajectory, Level level) {
		for (int i = 0; i < trajectory.Length; i++) {
			if (level.ActorAt(new Vec2d((int)trajectory[i].x, (int)trajectory[i].y)) != null) {
				return arrayUtil.Sub(trajectory, 0, i);
			}
		}
		return trajectory;
	}

	bool OnMap(TileMetaInfo[,] map, int x, int y) {
		return x >= left && x < right && y >= bottom && y < top && map[y, x] != null;
	}

	bool IsOpen(TileMetaInfo[,] map, int x, int y, bool shooting) {
		return OnMap(map, x, y) && !Blocks(map[y, x], shooting);
	}

	bool Blocks(TileMetaInfo tile, bool shooting) {
		return shooting ? !tile.canShootThrough : !tile.traversable;
	}
}
