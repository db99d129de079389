/*
 * Computes field of view by recursive shadowcasting. The origin is marked, then CastLight scans
 * each of the eight octants column by column outward, from slope 1 down to 0. Each octant is
 * handled as the first one, with dx along the main axis and y from dx down to 0, and an
 * OctantTransform maps those offsets onto the map. When an opaque cell cuts the visible wedge,
 * CastLight recurses on the part above it and carries on below.
 */
using UnityEngine;

public static class ShadowCast {
    public static void ComputeVisibility (int posX, int posY, int size, int [,] fovMap, int fovId, TileMetaInfo [,] map)
    {
        fovMap [posY, posX] = fovId;
		// The radius plus a half; CastLight squares it.
		float radius = size + 0.5f;
		
        for (int i = 0; i < s_octantTransform.Length; i++) {
            CastLight (posX, posY, radius, fovMap, fovId, map, 1, 1, 0, s_octantTransform [i]);
		}
	}

    private class OctantTransform
    {
        public int xx { get; private set; }
        public int xy { get; private set; }
        public int yx { get; private set; }
        public int yy { get; private set; }

        public OctantTransform(int xx, int xy, int yx, int yy)
        {
            this.xx = xx;
            this.xy = xy;
            this.yx = yx;
            this.yy = yy;
        }

        public override string ToString()
        {
            return string.Format("[OctantTransform {0,2:D} {1,2:D} {2,2:D} {3,2:D}]", this.xx, this.xy, this.yx, this.yy);
        }
    }

    /// <summary>
    /// Each entry swaps or negates the axes; for example, (0, 1, 1, 0) sends offset (dx, y) to map
    /// offset (y, dx).
    /// </summary>
    private static OctantTransform[] s_octantTransform = new OctantTransform[] {
                            new OctantTransform( 1,  0,  0,  1),
                            new OctantTransform( 0,  1,  1,  0),
                            new OctantTransform( 0, -1,  1,  0),
                            new OctantTransform(-1,  0,  0,  1),
                            new OctantTransform(-1,  0,  0, -1),
                            new OctantTransform( 0, -1, -1,  0),
                            new OctantTransform( 0,  1, -1,  0),
                            new OctantTransform( 1,  0,  0, -1)
                        };

    private static void CastLight (int posX, int posY, float size, int [,] fovMap, int fovId, TileMetaInfo [,] map, int startColumn, float leftViewSlope, float rightViewSlope, OctantTransform txfrm)
    {
        float sizeSquared = size * size;
        // Columns run to the rounded-up radius. With size 3 the radius is 3.5, so columns 1 to 4
        // are scanned; the squared test keeps (3,1) at 10 < 12.25 but drops (3,2) at 13.
        int sizeI = Mathf.CeilToInt (size);

        bool obstacleFound = false;
        float constrictedRightViewSlope = -1;
        // The map is indexed [y, x]: GetLength(1) is its width and GetLength(0) its height.
        int mapWidth = fovMap.GetLength(1);
        int mapHeight = fovMap.GetLength(0);

        for (int x = startColumn; x <= sizeI; ++x) {
            int dx = x;

            for (int y = dx; y >= 0; --y) {
                int updatedPosX = posX + (dx * txfrm.xx) + (y * txfrm.xy);
                int updatedPosY = posY + (dx * txfrm.yx) + (y * txfrm.yy);
                
                if (updatedPosX < 0 || updatedPosX >= mapWidth || updatedPosY < 0 || updatedPosY >= mapHeight) {
                    continue;
                }

                // Slopes of the cell's upper and lower corners; for dx 2, y 1 they are 1.5/1.5 = 1
                // and 0.5/2.5 = 0.2.
                float maxCornerSlope = (y + 0.5f) / (dx - 0.5f);
                float minCornerSlope = (y - 0.5f) / (dx + 0.5f);

                if (minCornerSlope > leftViewSlope) {
                    continue;                // Behind the start slope, go to the next one
                }

                if (maxCornerSlope < rightViewSlope) {
                    break;                   // Went past the end, done with this octant
                }

                float distanceSquared = dx * dx + y * y;
                if (distanceSquared < sizeSquared) {
                    fovMap [updatedPosY, updatedPosX] = fovId;  // Within radius, make visible
                }

                // A null tile blocks sight just as an opaque one does.
                bool blocksSight = map[updatedPosY, updatedPosX] == null || !map[updatedPosY, updatedPosX].transparent;

                // Inside a shadow, each further blocker moves the shadow's lower edge down, and
                // the first open cell restarts the wedge at that edge.
                if (obstacleFound) {
                    if (blocksSight) {
                        constrictedRightViewSlope = minCornerSlope;
                    } else {
                        obstacleFound = false;
                        leftViewSlope = constrictedRightViewSlope;
                    }
                } else {
                    if (blocksSight) {
                        // Recurses only when the blocker leaves an open wedge above it, scanning
                        // the next column between the old top slope and the blocker's upper
                        // corner.
                        if (maxCornerSlope <= leftViewSlope) {
                            CastLight(posX, posY, size, fovMap, fovId, map, x + 1, leftViewSlope, maxCornerSlope, txfrm);   // Cast again
                        }
                        obstacleFound = true;
                        constrictedRightViewSlope = minCornerSlope;
                    }
                }
            }

            // Reached end of blocked column, so stop scanning.
            if (obstacleFound) {
                break;
            }
        }
    }
}
