/*
 * Distance heuristics for pathfinding search: Manhattan, diagonal Manhattan, Euclidean, or None.
 */
using Pathfinding;

public enum Heuristic
{
	Manhattan,
	DiagonalManhattan,
	Euclidean,
	None
}
