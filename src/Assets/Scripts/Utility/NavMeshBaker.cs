/*
 * Loads a level by name and builds a recast navmesh whose bounds match the level's center and
 * size. It writes the serialized graphs to a per-level cache file, then destroys the pathfinding
 * object and unloads the level. Only the level load is yielded on; the scan, serialization and
 * file write run before the coroutine ends.
 */
using Modding;
using System.Collections;
using System.IO;
using UnityEngine;

namespace Assets.Scripts.Utility
{
    public class NavMeshBaker : HurtMonoBehavior
    {
        public IEnumerator BakeLevelNavmesh(string levelName)
        {
            // Load the level
            yield return StartCoroutine(GameManager.Instance.LoadLevel(ModUtilities.GetMapPath(levelName), levelName));

            // Create an astarpath base object
            var astar = ((GameObject)Instantiate(Resources.Load("NavmeshBase"))).GetComponent<AstarPath>();
            // The new instance is made the active pathfinder before the graph is configured and
            // scanned.
            AstarPath.active = astar;

            // Set the size of the graph to match the level
            astar.astarData.recastGraph.forcedBoundsCenter = RuntimeAssetManager.Instance.LevelRoot.CenterOfMap;
            astar.astarData.recastGraph.forcedBoundsSize = RuntimeAssetManager.Instance.LevelRoot.Size;

            Debug.Log("Starting navmesh calculation");

            // Generate the navmesh
            astar.ScanLoop(progress => Debug.Log($"Generating Navmesh: {progress.description} {progress.progress}"));

            Debug.Log("Calculation comleted, serializing graphs");

            // Save the navmesh
            var bytes = astar.astarData.SerializeGraphs(Pathfinding.Serialization.SerializeSettings.All);
            // For example, level "desert" gives <dataPath>/maps/desert.navcache.bytes, and any
            // earlier file at that path is replaced.
            var outPath = Application.dataPath + Path.DirectorySeparatorChar + "maps" + Path.DirectorySeparatorChar + levelName + ".navcache.bytes";
            if (File.Exists(outPath))
                File.Delete(outPath);
            File.WriteAllBytes(outPath, bytes);

            Debug.Log("Generation completed, file written to " + outPath);

            // Cleanup
            Destroy(astar.gameObject);
            GameManager.Instance.UnloadLevel();
        }
    }
}
