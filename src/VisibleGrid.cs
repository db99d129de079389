/*
 * Builds a walls, empty-cell and doors snapshot of a level rectangle for breadth-first fills,
 * optionally limited to what a searching actor can currently see. Fill sets the rectangle and then
 * classifies every cell in it. InBounds excludes empty cells, Passable excludes walls, and
 * Neighbours combines the two over four-way steps.
 */
using System.Collections.Generic;

public class VisibleGrid {
    public HashSet<Vec2d> walls;
    public HashSet<Vec2d> empty;
    public HashSet<Vec2d> doors;
    
    int minX, minY, maxX, maxY;
    Vec2d v;

    public VisibleGrid() {
        walls = new HashSet<Vec2d>();
        empty = new HashSet<Vec2d>();
        doors = new HashSet<Vec2d>();
    }

    public void Fill(Level level, int x, int y, int width, int height) {
        Restrict(level, x, y, width, height);
        BuildWalls(level);
    }

    public void Fill(Level level, Actor searchingParty, bool explore) {
        // The window is centred on the FOV object's position truncated to ints, with a half-size
        // equal to fov.size in both axes.
        var x = (int)searchingParty.fov.transform.position.x;
        var y = (int)searchingParty.fov.transform.position.y;
        var width = searchingParty.fov.size;
        var height = searchingParty.fov.size;

        Restrict(level, x, y, width, height);
        BuildWalls(level, searchingParty, explore);
    }

    /// <summary>
    /// Unlike SquareGrid, max is clamped to the last index and walls are built inclusively, and
    /// InBounds treats max as inclusive too, so the last row and column can be neighbours.
    /// </summary>
    void Restrict(Level level, int x, int y, int width, int height) {
        minX = x - width < 0 ? 0 : x - width;
        minY = y - height < 0 ? 0 : y - height;
        maxX = x + width >= level.width ? level.width - 1 : x + width;
        maxY = y + height >= level.height ? level.height - 1 : y + height;
    }

    void BuildWalls(Level level, Actor searchingParty, bool explore) {
        // Require a FOV grid to build the walls

        walls.Clear();
        empty.Clear();
        doors.Clear();

        v = new Vec2d();
        // Each cell goes into at most one set, tested in order: null tile, green stuff the party
        // can't cross, door, then a cell outside the FOV or not traversable.
        for (var i = minY; i <= maxY; i++) {
            for (var j = minX; j <= maxX; j++) {
                v.x = j;
                v.y = i;
                if (level.mapLayer[i, j] == null) {
                    empty.Add(v);
                } else if (level.mapLayer[i, j].greenStuff && !searchingParty.traversability.greenStuff) {
                    walls.Add(v);
                } else if (level.doorsByTile.ContainsKey(v)) {
                    // A door stays out of walls even when it lies outside the FOV.
                    doors.Add(v);
                } else if ((!explore && (searchingParty.fov.fovMap[i, j] != searchingParty.fov.id)) || !level.mapLayer[i, j].traversable) {
                    walls.Add(v);
                }
            }
        }
    }

    /// <summary>
    /// Classifies the same way with no party and no FOV, so green stuff falls to the traversable
    /// test.
    /// </summary>
    void BuildWalls(Level level) {
        for (var i = minY; i <= maxY; i++) {
            for (var j = minX; j <= maxX; j++) {
                v.x = j;
                v.y = i;
                if (level.mapLayer[i, j] == null) {
                    empty.Add(v);
                } else if (level.doorsByTile.ContainsKey(v)) {
                    doors.Add(v);
                } else if (!level.mapLayer[i, j].traversable) {
                    walls.Add(v);
                }
            }
        }
    }

    public bool InBounds(Vec2d id) {
        // Empty cells count as out of bounds, so even ignoreWalls can't step onto them.
        return minX <= id.x && id.x <= maxX && minY <= id.y && id.y <= maxY && !empty.Contains(id);
    }

    public bool Passable(Vec2d id) {
        return !walls.Contains(id);
    }

    public void Neighbours(Vec2d id, bool ignoreWalls, List<Vec2d> neighbours) {
        neighbours.Clear();
        foreach (var dir in SquareGrid.DIRS) {
            var next = new Vec2d(id.x + dir.x, id.y + dir.y);
            if (InBounds(next)) {
                // ignoreWalls admits walls but still only in-window, non-empty cells.
                if (ignoreWalls || Passable(next)) {
                    neighbours.Add(next);
                }
            }
        }
    }
}
