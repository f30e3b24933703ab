/*
 * Debug display modes for pathfinding graphs, including three single-letter members.
 */
using Pathfinding;

public enum GraphDebugMode
{
	Areas,
	G,
	H,
	F,
	Penalty,
	Connections,
	Tags
}
