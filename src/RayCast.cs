/*
 * Marks the cells visible from a position by casting grid rays to each point of FOV.SquareBorder.
 * A second pass then adds opaque, non-traversable cells that touch a transparent cell already
 * marked. Visible cells are marked by writing fovId into fovMap, so a visibility test compares a
 * cell with that id.
 */
using UnityEngine;

public static class RayCast {
    public static void ComputeVisibility (int posX, int posY, int size, int [,] fovMap, int fovId, TileMetaInfo [,] map) {
        int [,] border = FOV.SquareBorder(posX, posY, size);

        // Holds size+1 points, so each border point may lie at most size cells away along its
        // longer axis.
        int [,] ray = new int[size + 1, 2];
        int mapHeight = fovMap.GetLength(0) - 1;
        int mapWidth = fovMap.GetLength(1) - 1;

        int length;

        for (int i = 0; i < border.GetLength(0); ++i) {
            length = Brezenham.MakeLineAlt(posX, posY, border[i, 0], border[i, 1], ray); // Get next border point

            for (int j = 0; j < length; ++j) {
                int y = ray[j, 1];
                int x = ray[j, 0];

                // A ray stops at the map edge or at a null tile.
                if (x < 0 || x > mapWidth || y < 0 || y > mapHeight) {
                    break;
                }

                if (map[y, x] == null) {
                    break;
                }

                fovMap[y, x] = fovId;

                // An opaque cell is marked before the ray stops, while the start cell never stops
                // a ray.
                if (j > 0 && map[y, x].transparent == false) {
                    break;
                }
            }
        }

        int mapTotalHeight = map.GetLength(0);
        int mapTotalWidth = map.GetLength(1);

        for (int dy = -size; dy <= size; ++dy) {
            for (int dx = -size; dx <= size; ++dx) {
                int x = dx + posX;
                int y = dy + posY;

                // The second pass fills in opaque, non-traversable cells that no ray marked, if
                // one of their eight neighbours is both marked and transparent.
                if (x >= 0 && x < mapTotalWidth && y >= 0 && y < mapTotalHeight && fovMap[y, x] != fovId && map[y, x] != null && !map[y, x].transparent && !map[y, x].traversable) {
                    bool hasNeighbour = false;

                    for (int ddx = -1; ddx < 2; ++ddx) {
                        for (int ddy = -1; ddy < 2; ++ddy) {
                            if (ddx == 0 && ddy == 0) {
                                continue;
                            }

                            int neighbourX = x + ddx;
                            int neighbourY = y + ddy;

                            if (neighbourX >= 0 && neighbourX < mapTotalWidth && neighbourY >= 0 && neighbourY < mapTotalHeight && fovMap[neighbourY, neighbourX] == fovId && map[neighbourY, neighbourX].transparent)
                            {
                                hasNeighbour = true;
                                break;
                            }
                        }

                        if (hasNeighbour)
                        {
                            break;
                        }
                    }

                    if (hasNeighbour)
                    {
                        fovMap[y, x] = fovId;
                    }
                }
            }
        }
    }
}
