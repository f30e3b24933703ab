// Stand-in for UnityEngine.Terrain (Unity engine, absent here): a flat terrain at its transform's height.
namespace UnityEngine
{
    public class Terrain : Behaviour
    {
        public TerrainData terrainData { get; set; }
        public float treeBillboardDistance { get; set; } = 50f;
        public float treeCrossFadeLength { get; set; } = 5f;
        public float heightmapPixelError { get; set; } = 5f;
        public float detailObjectDensity { get; set; } = 1f;

        public float SampleHeight(Vector3 worldPosition)
        {
            return 0f;
        }

        public void Flush()
        {
        }
    }
}
