/*
 * Callback receiving one NavGraph.
 */
using Pathfinding;

public delegate void OnGraphDelegate(NavGraph graph);
