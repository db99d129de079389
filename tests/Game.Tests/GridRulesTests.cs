/*
 * Checks the grid and dice helpers on their own, without booting the game: the priority queue's
 * order, A* on a hand-built graph, Bresenham lines, shadow-cast visibility, and dice ranges and
 * comparison.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Rules of the first commit's grid code that moving, aiming and seeing rest on.
public class GridRulesTests {
  // An open 5x5 grid with walls; four directions, unit cost.
  class Grid : WeightedGraph {
    public HashSet<Vec2d> walls = new HashSet<Vec2d>();
    public int Cost(Vec2d a, Vec2d b) { return 1; }
    /// <summary>
    /// Clears the list first, since the caller passes in a list to fill. Only neighbours inside the
    /// 5x5 bounds and not in walls are added.
    /// </summary>
    public void Neighbours(Vec2d id, List<Vec2d> neighbours) {
      neighbours.Clear();
      foreach (Vec2d d in SquareGrid.DIRS) {
        Vec2d n = new Vec2d(id.x + d.x, id.y + d.y);
        if (n.x >= 0 && n.y >= 0 && n.x < 5 && n.y < 5 && !walls.Contains(n)) neighbours.Add(n);
      }
    }
  }

  [Fact]
  public void PriorityQueueGivesTheSmallestPriorityFirstAndTiesInOrder() {
    PriorityQueue queue = new PriorityQueue();
    queue.Enqueue(new Vec2d(1, 1), 5);
    queue.Enqueue(new Vec2d(2, 2), 3);
    queue.Enqueue(new Vec2d(3, 3), 3);
    // Priority 3 comes before 5, and of the two 3s the one enqueued first comes out first.
    Assert.Equal(new Vec2d(2, 2), queue.Dequeue());
    Assert.Equal(new Vec2d(3, 3), queue.Dequeue());
    Assert.Equal(new Vec2d(1, 1), queue.Dequeue());
    Assert.Equal(0, queue.Count);
  }

  [Fact]
  public void AStarGoesAroundAWallByTheShortestWayAndMissesAWalledOffGoal() {
    Grid grid = new Grid();
    // Walls at x = 2 for y 0 to 3 leave a single gap at (2,4).
    for (int y = 0; y < 4; y++) grid.walls.Add(new Vec2d(2, y));
    AStar search = new AStar();
    search.Perform(grid, new Vec2d(0, 0), new Vec2d(4, 0));
    // The way from (0,0) to (4,0) goes up to y = 4, across through the gap and down: 4 + 4 + 4 =
    // 12 steps at cost 1.
    Assert.Equal(12, search.costSoFar[new Vec2d(4, 0)]);

    grid.walls.Add(new Vec2d(2, 4));
    search.Perform(grid, new Vec2d(0, 0), new Vec2d(4, 0));
    // With the gap closed the goal is never reached, so it has no cameFrom entry.
    Assert.False(search.cameFrom.ContainsKey(new Vec2d(4, 0)));
  }

  [Fact]
  public void ALineIsTheSameBothWays() {
    Vector2[] there = Brezenham.MakeLine(new Vector3(0, 0), new Vector3(5, 2), false);
    Vector2[] back = Brezenham.MakeLine(new Vector3(5, 2), new Vector3(0, 0), false);
    // From (0,0) to (5,2) the line holds 6 points, one per x, and reversed it covers the same
    // cells.
    Assert.Equal(6, there.Length);
    Assert.Equal(new HashSet<Vector2>(there), new HashSet<Vector2>(back));
    // From a point to itself, with true as the third argument, the line is empty.
    Assert.Empty(Brezenham.MakeLine(new Vector3(3, 3), new Vector3(3, 3), true));
  }

  [Fact]
  public void AWallHidesWhatIsBehindItButIsSeenItself() {
    TileMetaInfo[,] map = new TileMetaInfo[7, 7];
    for (int y = 0; y < 7; y++)
      for (int x = 0; x < 7; x++) {
        map[y, x] = new GameObject("tile").AddComponent<TileMetaInfo>();
        // Only the tile at x = 4, y = 3 is opaque.
        map[y, x].transparent = !(x == 4 && y == 3);
      }
    int[,] fov = new int[7, 7];
    ShadowCast.ComputeVisibility(1, 3, 5, fov, 1, map);
    // fov, like map, is indexed [y, x]. The wall is marked seen, the tile behind it on row 3 stays
    // 0, and (x 1, y 0) is seen.
    Assert.Equal(1, fov[3, 4]);
    Assert.Equal(0, fov[3, 6]);
    Assert.Equal(1, fov[0, 1]);
  }

  [Fact]
  public void DiceRollWithinTheirRangeAndCompareByTheirBestRoll() {
    Dice dice = new Dice(2, 6, 1);
    // 2d6+1 rolls from 2 + 1 = 3 to 12 + 1 = 13.
    for (int i = 0; i < 50; i++) Assert.InRange(dice.Roll(), 3, 13);
    Assert.Equal("2d6+1", dice.AsString());
    // Compared by best roll, 1d12 reaches 12 and 1d4+4 only 8.
    Assert.True(new Dice(1, 12).IsBetterThan(new Dice(1, 4, 4)));
    Assert.False(new Dice(1, 4, 4).IsBetterThan(new Dice(1, 12)));
  }
}
