/*
 * A minimal priority queue for A* that keeps items and priorities in two parallel lists. Enqueue
 * appends in constant time, and Dequeue scans linearly for the lowest priority.
 */
using System.Collections.Generic;
using UnityEngine;

public class PriorityQueue {
    List<Vec2d> locations;
    List<int> priorities;
    class Tuple {
        public Vec2d location;
        public int priority;

        public Tuple(Vec2d location, int priority) {
            this.location = location;
            this.priority = priority;
        }
    }

    public PriorityQueue() {
        locations = new List<Vec2d>();
        priorities = new List<int>();
    }

    public int Count {
        get { return locations.Count; }

    }

    public void Enqueue(Vec2d item, int priority) {
        locations.Add(item);
        priorities.Add(priority);
    }

    Vec2d bestItem;

    /// <summary>
    /// The strict &lt; keeps the earliest-enqueued item among equal priorities. The queue must not
    /// be empty, or indexing entry 0 throws.
    /// </summary>
    public Vec2d Dequeue() {
        var best = 0;
        for (int i = 0, count = priorities.Count; i < count; i++) {
            if (priorities[i] < priorities[best]) {
                best = i;
            }
        }
        bestItem = locations[best];
        locations.RemoveAt(best);
        priorities.RemoveAt(best);
        return bestItem;
    }

    public void Clear() {
        locations.Clear();
        priorities.Clear();
    }
}
