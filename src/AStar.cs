/*
 * Finds cheapest paths over a WeightedGraph with A*. Perform expands cells from the start in order
 * of cost so far plus Manhattan distance to the goal. It records each reached cell's predecessor
 * in cameFrom and its path cost in costSoFar, and callers read both afterwards. The queue, the two
 * maps and the neighbour list are reused and cleared at the start of every run.
 */
using UnityEngine;
using System.Collections.Generic;

public class AStar {

    public Dictionary<Vec2d, Vec2d> cameFrom;
    public Dictionary<Vec2d, int> costSoFar;
    PriorityQueue frontier;
    List<Vec2d> neighbours;

    public AStar() {
        cameFrom = new Dictionary<Vec2d, Vec2d>();
        costSoFar = new Dictionary<Vec2d, int>();
        frontier = new PriorityQueue();
        neighbours = new List<Vec2d>();
    }

    /// <summary>
    /// Manhattan distance: for example, (1,2) to (4,0) gives 3 + 2 = 5, which never overestimates
    /// four-way steps that each cost 1, as SquareGrid charges.
    /// </summary>
    public static int Heuristic(Vec2d a, Vec2d b) {
        return Mathf.Abs(a.x - b.x) + Mathf.Abs(a.y - b.y);
    }

    public void Perform(WeightedGraph graph, Vec2d start, Vec2d goal) {
        cameFrom.Clear();
        costSoFar.Clear();
        frontier.Clear();

        frontier.Enqueue(start, 0);
        // The start is its own predecessor, the one entry whose key equals its value.
        cameFrom[start] = start;
        costSoFar[start] = 0;

        while (frontier.Count > 0) {
            var current = frontier.Dequeue();

            if (current.Equals(goal)) {
                // Stops once the goal is dequeued; if the goal is unreachable, the frontier simply
                // empties and the goal never appears in cameFrom.
                break;
            }

            graph.Neighbours(current, neighbours);

            foreach (var next in neighbours) {
                var newCost = costSoFar[current] + graph.Cost(current, next);
                // A cheaper route re-enqueues a cell without removing its older entry; that stale
                // copy is dequeued later and re-expanded against the improved costSoFar, which
                // adds work but changes no result.
                if (!costSoFar.ContainsKey(next) || newCost < costSoFar[next]) {
                    costSoFar[next] = newCost;
                    var priority = newCost + Heuristic(next, goal);
                    frontier.Enqueue(next, priority);
                    cameFrom[next] = current;
                }
            }
        }
    }
}
