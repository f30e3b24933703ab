/*
 * Callback receiving a pathfinding Path.
 */
using Pathfinding;

public delegate void OnPathDelegate(Path p);
