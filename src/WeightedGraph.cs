/*
 * Grid graph: the move cost between two cells, plus a neighbour listing written into a caller's
 * list.
 */
using System.Collections.Generic;

public interface WeightedGraph {
	int Cost(Vec2d a, Vec2d b);
	void Neighbours(Vec2d id, List<Vec2d> neighbours);
}
