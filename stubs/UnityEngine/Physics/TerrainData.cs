// Stand-in for UnityEngine.TerrainData and TreePrototype (Unity engine, absent here): terrain size and tree prototypes.
namespace UnityEngine
{
    public class TerrainData : Object
    {
        public Vector3 size { get; set; } = new Vector3(1000f, 600f, 1000f);
        public TreePrototype[] treePrototypes { get; set; } = new TreePrototype[0];

        /// <summary>
        /// Empty here; Unity reloads prototypes.
        /// </summary>
        public void RefreshPrototypes()
        {
        }
    }

    public class TreePrototype
    {
        public GameObject prefab { get; set; }
        public float bendFactor { get; set; }
    }
}
