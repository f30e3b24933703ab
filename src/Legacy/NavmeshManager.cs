/*
 * Configures the first A* graph when it is a recast graph: a minimum region size of 5, no
 * pathfinding threads, no path logging and unlimited graph updates. In any other case it changes
 * nothing.
 */
using Pathfinding;

public class NavmeshManager : Singleton<NavmeshManager>
{
    private const float RUNTIME_MIN_REGION_SIZE = 5.0f;
    public void Initialize(AstarPath astarPathfinder)
    {
        if (astarPathfinder.graphs.Length == 0)
        {
            return;
        }
        RecastGraph graph0 = astarPathfinder.graphs[0] as RecastGraph;
        if (graph0 == null)
        {
            return;
        }
        graph0.minRegionSize = NavmeshManager.RUNTIME_MIN_REGION_SIZE;
        astarPathfinder.threadCount = ThreadCount.None;
        astarPathfinder.logPathResults = PathLog.None;
        astarPathfinder.limitGraphUpdates = false;
    }
}
