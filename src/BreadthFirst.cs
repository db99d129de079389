/*
 * Performs a breadth-first flood over a VisibleGrid from a start cell and collects into result the
 * cells a CheckLocation delegate accepts, in order of step distance. Flags choose whether to stop
 * at the first match, whether walls may be crossed, and whether rejected cells stop the spread.
 * All working collections are kept between calls and cleared at the start of each one.
 */
using System.Collections.Generic;

public class BreadthFirst {
    public List<Vec2d> result;
    Dictionary<Vec2d, bool> visited;
    Queue<Vec2d> frontier;
    List<Vec2d> neighbours;
    Vec2d current;

    public BreadthFirst() {
        result = new List<Vec2d>();
        visited = new Dictionary<Vec2d, bool>();
        frontier = new Queue<Vec2d>();
        neighbours = new List<Vec2d>();
    }

    /// <summary>
    /// The shorter overloads default the omitted flags to false.
    /// </summary>
    public void Fill(VisibleGrid graph, Vec2d start, CheckLocation checker, bool onlyFirst) {
        Init(graph, start, checker, onlyFirst, false, false);
    }
    
    public void Fill(VisibleGrid graph, Vec2d start, CheckLocation checker, bool onlyFirst, bool ignoreWalls) {
        Init(graph, start, checker, onlyFirst, ignoreWalls, false);
    }

    public void Fill(VisibleGrid graph, Vec2d start, CheckLocation checker, bool onlyFirst, bool ignoreWalls, bool stopOnCheckFail) {
        Init(graph, start, checker, onlyFirst, ignoreWalls, stopOnCheckFail);   
    }

    void Init(VisibleGrid graph, Vec2d start, CheckLocation checker, bool onlyFirst, bool ignoreWalls, bool stopOnCheckerFail) {
        frontier.Clear();
        frontier.Enqueue(start);
        result.Clear();

        visited.Clear();
        // Cells are marked on enqueue, so each one is queued and checked at most once.
        visited[start] = true;

        while (frontier.Count > 0) {
            current = frontier.Dequeue();
            if (checker(current)) {
                result.Add(current);
                if (onlyFirst) {
                    // With onlyFirst, result holds just the nearest accepted cell.
                    break;
                }
            } else if (stopOnCheckerFail) {
                // A rejected cell isn't expanded, so the flood spreads only through accepted
                // cells; if the start itself is rejected, nothing else is examined.
                continue;
            }

            graph.Neighbours(current, ignoreWalls, neighbours);
            foreach (var next in neighbours) {
                if (!visited.ContainsKey(next)) {
                    visited[next] = true;
                    frontier.Enqueue(next);
                }
            }
        }
    }
}
