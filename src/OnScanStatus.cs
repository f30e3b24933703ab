/*
 * Callback receiving scan Progress.
 */
using Pathfinding;

public delegate void OnScanStatus(Progress progress);
