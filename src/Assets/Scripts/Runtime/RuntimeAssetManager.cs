/*
 * Looks up prefabs by name and loads the level's pathfinding graph. LoadPrefab returns
 * NetworkObjectPool's server prefab when a config exists. Otherwise it loads from Resources once
 * and caches the result, a null one included, which is then returned without reloading.
 * LoadNavmesh creates a NavmeshBase AstarPath under the level root and fills it from the level's
 * embedded cache or from a bytes file named after the active scene. It then hands the result to
 * NavmeshManager.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

public class RuntimeAssetManager : Singleton<RuntimeAssetManager>
{
    public LevelRootRegister LevelRoot;

    private readonly Dictionary<string, GameObject> _loadedPrefabs;
    /// <summary>
    /// Static, so each load replaces the held reference.
    /// </summary>
    private static AstarPath _navmeshObject;

    public RuntimeAssetManager()
    {
        _loadedPrefabs = new Dictionary<string, GameObject>();
    }

    private void Start()
    {
    }

    public GameObject LoadPrefab(string prefab)
    {
        GameObject myPrefab;
        NetworkInstantiateConfigInternal networkPrefabConfig = Singleton<NetworkObjectPool>.Instance.GetPrefabConfig(prefab);
        if (networkPrefabConfig != null)
        {
            return networkPrefabConfig.Server.Prefab.gameObject;
        }
        else if (!_loadedPrefabs.TryGetValue(prefab, out myPrefab))
        {
            myPrefab = (GameObject) Resources.Load(prefab);
            _loadedPrefabs[prefab] = myPrefab;
        }
        return myPrefab;
    }

    /// <summary>
    /// Returns true once NavmeshManager is initialised. Returns false when no cache file exists or
    /// anything throws, including a null LevelRoot, and errors are logged rather than rethrown.
    /// </summary>
    public bool LoadNavmesh()
    {
        try
        {
            if (LevelRoot.NavmeshCache == null)
            {
                Debug.Log("No embedded navmesh found, searching project folder");
                // The path is dataPath/maps/<scene>.navcache.bytes; for example, scene "Town"
                // reads maps/Town.navcache.bytes.
                var fileName = Application.dataPath + Path.DirectorySeparatorChar + "maps" + Path.DirectorySeparatorChar + SceneManager.GetActiveScene().name + ".navcache.bytes";
                if (File.Exists(fileName))
                {
                    Debug.Log("Navmesh cache found on filesystem, attempting to load: " + fileName);

                    _navmeshObject = ((GameObject)Instantiate(Resources.Load("NavmeshBase"))).GetComponent<AstarPath>();
                    // Raw bytes are set first, and DeserializeGraphs then builds the graphs from
                    // them.
                    _navmeshObject.astarData.SetData(File.ReadAllBytes(fileName), 0);
                    _navmeshObject.transform.parent = LevelRoot.transform;
                    _navmeshObject.astarData.DeserializeGraphs();

                    Singleton<NavmeshManager>.Instance.Initialize(_navmeshObject);
                    return true;
                }

                Debug.Log("No navmesh cache found on filesystem at: " + fileName);
                return false;
            }

            _navmeshObject = ((GameObject)Instantiate(Resources.Load("NavmeshBase"))).GetComponent<AstarPath>();
            // Embedded route: the level's cached asset becomes the startup cache that
            // LoadFromCache reads.
            _navmeshObject.astarData.file_cachedStartup = LevelRoot.NavmeshCache;
            _navmeshObject.transform.parent = LevelRoot.transform;
            _navmeshObject.astarData.LoadFromCache();

            Singleton<NavmeshManager>.Instance.Initialize(_navmeshObject);
            return true;
        }
        catch (System.Exception e)
        {
            Debug.LogError("Exception when loading navmesh " + e.Message + e.StackTrace);
            return false;
        }
    }

}
