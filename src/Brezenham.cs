/*
 * Traces integer grid lines between two points and tests whether each cell before the end is free
 * for movement or shooting. MakeLineAlt steps a line from one end, MakeLine runs it both ways and
 * merges the two, and CanMakeLine checks the merged cells against the level's tiles and actors.
 */
using UnityEngine;

public class Brezenham {
	public Brezenham () {}
	
	public static bool CanMakeMoveLine (Vector3 a, Vector3 b, int range, Level level) {
		return CanMakeLine (a, b, range, level, false, false);
	}

	public static bool CanMakeShootingLine (Vector3 a, Vector3 b, int range, Level level) {
		return CanMakeLine (a, b, range, level, true, false);
	}

	public static bool CanMakeLine (Vector3 a, Vector3 b, int range, Level level, bool shooting, bool ignoreInvisible) {
		bool makeLine = true;

		Vector2 [] line = MakeLine (a, b, true);
		// An empty line fails, as does one with more cells than range; a range of zero or less
		// means no limit. Example: (0,0) to (3,0) gives three cells after dropping the start, so
		// range 2 fails and range 3 passes.
		if (line.Length == 0 || (range > 0 && line.Length > range)) {
			return false;
		}

		for (int index = 0; index < line.Length; index++) {
			Vector2 point = line [index];
			Vec2d p = new Vec2d ((int)point.x, (int)point.y);

			Actor actor = level.ActorAt (p);

			// The last cell is the target itself, so its tile and occupant never block. Any other
			// actor blocks, except an invisible one when ignoreInvisible is set.
			if (index < (line.Length - 1)) {
				if (
					(!level.mapLayer [(int)point.y, (int)point.x].traversable && !shooting) ||
					(!level.mapLayer [(int)point.y, (int)point.x].canShootThrough && shooting) ||
                    (actor != null && (!ignoreInvisible || actor.visibility.visible))
					) {
					makeLine = false;
					break;
				}
			}
		}

		return makeLine;
	}

	public static Vector2 [] MakeLine (Vector3 a, Vector3 b, bool discardFirst) {
		int maxLength = (int)Mathf.Ceil (Vector3.Distance (a, b));
		
		if (maxLength == 0) {
			return new Vector2[]{};
		}
		
		// MakeLineAlt writes longest+1 points, at most maxLength+1, which fits in maxLength*2 rows
		// once maxLength is at least 1.
		int [,] linePoints = new int[maxLength * 2, 2];
		int length = Brezenham.MakeLineAlt((int)a.x, (int)a.y, (int)b.x, (int)b.y, linePoints);
		
		int [,] lineAgain = new int[maxLength * 2, 2];
		Brezenham.MakeLineAlt ((int)b.x, (int)b.y, (int)a.x, (int)a.y, lineAgain);
			
		int graphX;
		int graphXAgain;
        int graphY;
        int graphYAgain;

        // Pairs each forward point with the same step of the reverse line and keeps the larger
        // coordinate where they differ. Swapping a and b then yields the same cells in reverse
        // order.
        for (int index = 0, reverseIndex = length - 1; index < length; index++) {
			graphX = linePoints[index, 0];
			graphXAgain = lineAgain[reverseIndex, 0];

            graphY = linePoints[index, 1];
            graphYAgain = lineAgain[reverseIndex, 1];

            linePoints[index, 0] = graphX == graphXAgain ? graphX : Mathf.Max (graphX, graphXAgain);
            linePoints[index, 1] = graphY == graphYAgain ? graphY : Mathf.Max(graphY, graphYAgain);

            reverseIndex--;
		}

        int startIndex = 0;
        if (discardFirst) {
            startIndex = 1;
            length--;
        }
		
		Vector2 [] line = new Vector2[length];

        for (int index = 0; index < length; index++) {
			line[index] = new Vector2(linePoints[index + startIndex, 0], linePoints[index + startIndex, 1]);
		}
		
		return line;
	}
	
	public static int MakeLineAlt(int x, int y, int x2, int y2, int [,] result) {
		int w = x2 - x;
		int h = y2 - y;
		int dx1 = 0;
		int dy1 = 0;
		int dx2 = 0;
		int dy2 = 0;
		if (w<0) dx1 = -1 ; else if (w>0) dx1 = 1;
		if (h<0) dy1 = -1 ; else if (h>0) dy1 = 1;
		if (w<0) dx2 = -1 ; else if (w>0) dx2 = 1;
		int longest = Mathf.Abs(w) ;
		int shortest = Mathf.Abs(h) ;
		if (!(longest>shortest)) {
			longest = Mathf.Abs(h) ;
			shortest = Mathf.Abs(w) ;
			if (h<0) dy2 = -1 ; else if (h>0) dy2 = 1;
			dx2 = 0 ;      
		}
		// The error term starts at half the long axis. Example (0,0) to (3,1): the steps are
		// (0,0), (1,0), (2,1), (3,1), and 4 is returned.
		int numerator = longest >> 1 ;
		int index = 0;
		for (int i=0;i<=longest;i++) {
			result[index, 0] = x;
			result[index++, 1] = y;
			numerator += shortest ;
			if (!(numerator<longest)) {
				numerator -= longest ;
				x += dx1;
				y += dy1;
			} else {
				x += dx2;
				y += dy2;
			}
		}
		
		return index;
	}
}
