/*
 * Three threading options for graph updates, numbered implicitly from zero.
 */
using Pathfinding;

public enum GraphUpdateThreading
{
	UnityThread,
	SeparateThread,
	SeparateAndUnityInit
}
