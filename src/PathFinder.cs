/*
 * Runs grid searches for movement and placement. Path queries fill a shared square grid around the
 * start with the actor's view of the level, run A* from start to goal, then follow the came-from
 * links back from the goal to build the list of steps. Space queries fill a shared visible grid
 * and run a breadth-first search that collects locations passing a checker. Every search reuses
 * the same static grid and search objects, so each call refills them before it searches.
 */
using System.Collections.Generic;
using UnityEngine;

public static class PathFinder
{
    /// <summary>
    /// Default half-width of the area filled around the start for path searches.
    /// </summary>
    public const int SEARCH_RADIUS = 9;
    private static SquareGrid squareGrid;
    private static VisibleGrid visibleGrid;
    private static AStar aStar;
    private static BreadthFirst breadthFirst;

    static PathFinder()
    {
        squareGrid = new SquareGrid();
        visibleGrid = new VisibleGrid();
        aStar = new AStar();
        breadthFirst = new BreadthFirst();
    }

    public static Vec2d[] FindPath(Level level, Actor actor, Vec2d a, Vec2d b, int searchRadius)
    {
        squareGrid.Fill(level, actor, a.x, a.y, searchRadius, searchRadius);
        aStar.Perform(squareGrid, a, b);

        // An unreached goal yields an empty array rather than null.
        if (aStar.cameFrom.ContainsKey(b))
        {
            Vec2d next = b;
            List<Vec2d> path = new List<Vec2d> { next };
            // If b equals a, the list holds only b, and the removal below empties it.
            while (next != a)
            {
                next = aStar.cameFrom[next];
                path.Add(next);
            }

            path.RemoveAt(path.Count - 1); //Remove the first position where the agent was standing
            // Example: links (2,0)→(1,0)→(0,0) from a=(0,0) give [(2,0),(1,0),(0,0)], which is
            // trimmed to [(2,0),(1,0)] and reversed to [(1,0),(2,0)]. The result starts one step
            // from the agent and ends on the goal.
            path.Reverse();
            return path.ToArray();
        }

        return new Vec2d[] { };
    }

    public static Vec2d[] FindPath(Level level, Actor actor, Vec2d a, Vec2d b)
    {
        return FindPath(level, actor, a, b, SEARCH_RADIUS);
    }

    public static Vec2d[] FindPathOrGetClose(Level level, Actor actor, Vec2d a, Vec2d b, int searchRadius)
    {
        squareGrid.Fill(level, actor, a.x, a.y, searchRadius, searchRadius);
        aStar.Perform(squareGrid, a, b);

        if (!aStar.cameFrom.ContainsKey(b))
        {
            // When the goal is out of reach, the explored node closest to it by the heuristic
            // becomes the new goal. The comparison is strict, so ties keep the earlier candidate
            // and the start beats any node that is only equally close.
            Vec2d bestStop = a;
            float minCost = AStar.Heuristic(bestStop, b);

            foreach (Vec2d key in aStar.cameFrom.Keys)
            {
                float cost = AStar.Heuristic(key, b);
                if (cost < minCost)
                {
                    minCost = cost;
                    bestStop = key;
                }
            }

            // No explored node is closer than the start, so no move is returned.
            if (bestStop == a)
            {
                return new Vec2d[] { };
            }

            b = bestStop;
        }

        Vec2d next = b;
        List<Vec2d> res = new List<Vec2d> { next };
        while (next != a)
        {
            next = aStar.cameFrom[next];
            res.Add(next);
        }

        res.RemoveAt(res.Count - 1); //Remove the first position where the agent was standing
        res.Reverse();
        return res.ToArray();
    }

    public static Vec2d[] FindPathOrGetClose(Level level, Actor actor, Vec2d a, Vec2d b)
    {
        return FindPathOrGetClose(level, actor, a, b, SEARCH_RADIUS);
    }

    public static List<Vec2d> FindSpace(Level level, Vec2d start, CheckLocation checker, bool onlyFirst, bool ignoreWalls)
    {
        // Space searches use a fixed radius of 4, independent of SEARCH_RADIUS.
        int searchRadius = 4;
        visibleGrid.Fill(level, start.x, start.y, searchRadius, searchRadius);
        breadthFirst.Fill(visibleGrid, start, checker, onlyFirst, ignoreWalls);

        return breadthFirst.result;
    }

    public static List<Vec2d> FindSpace(Level level, Vec2d start, CheckLocation checker)
    {
        int searchRadius = 4;
        visibleGrid.Fill(level, start.x, start.y, searchRadius, searchRadius);
        breadthFirst.Fill(visibleGrid, start, checker, false);

        return breadthFirst.result;
    }

    public static List<Vec2d> FindUnoccupiedSpace(Level level, Actor actor, Vec2d start)
    {
        visibleGrid.Fill(level, actor, false);
        // Accepts any traversable tile with no actor on it.
        breadthFirst.Fill(visibleGrid, start, (Vec2d location) => { return level.ActorAt(location) == null && level.mapLayer[location.y, location.x].traversable; }, false);

        return breadthFirst.result;
    }

    public static List<Vector3> FindUnoccupiedSpace(Level level, Actor actor, Vector3 start)
    {
        List<Vec2d> vec2dList = FindUnoccupiedSpace(level, actor, new Vec2d(start));
        List<Vector3> vLs = new List<Vector3>();
        foreach (Vec2d v in vec2dList)
        {
            vLs.Add(v.ToVector3());
        }

        return vLs;
    }

    public static List<Vec2d> FindSafeUnoccupiedSpace(Level level, Actor actor, Vec2d start)
    {
        visibleGrid.Fill(level, actor, false);
        breadthFirst.Fill(visibleGrid, start, (Vec2d location) =>
        {
            // Like FindUnoccupiedSpace, but harmful tiles are also rejected.
            return level.ActorAt(location) == null
            && level.mapLayer[location.y, location.x].traversable
            && !level.IsHarmful(location);
        }
        , false);

        return breadthFirst.result;
    }

    public static List<Vector3> FindSafeUnoccupiedSpace(Level level, Actor actor, Vector3 start)
    {
        List<Vec2d> vec2dList = FindSafeUnoccupiedSpace(level, actor, new Vec2d(start));
        List<Vector3> vLs = new List<Vector3>();
        foreach (Vec2d v in vec2dList)
        {
            vLs.Add(v.ToVector3());
        }

        return vLs;
    }

    public static List<Vec2d> FindLegitDestinations(Level level, Actor actor, Vec2d start)
    {
        // Uses the same checker as the safe search, but the grid is filled with the flag set and
        // ignoreWalls is passed as false.
        visibleGrid.Fill(level, actor, true);
        breadthFirst.Fill(visibleGrid, start, (Vec2d location) =>
        {
            return level.ActorAt(location) == null
            && level.mapLayer[location.y, location.x].traversable
            && !level.IsHarmful(location);
        }
        , false, false);

        return breadthFirst.result;
    }
}
