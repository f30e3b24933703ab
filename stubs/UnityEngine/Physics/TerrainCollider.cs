// Stand-in for UnityEngine.TerrainCollider (Unity engine, absent here): terrain collider, solid below the (flat) terrain surface.
namespace UnityEngine
{
    /// <summary>
    /// Collides as a flat box at the transform's height and ignores terrain heights, unlike Unity,
    /// whose terrain collider follows the heightmap.
    /// </summary>
    public class TerrainCollider : Collider
    {
        private const float Depth = 1000f;

        public TerrainData terrainData { get; set; }

        internal override bool TryGetShape(out PhysicsShape shape)
        {
            shape = default(PhysicsShape);
            TerrainData data = terrainData;
            if (data == null)
            {
                Terrain terrain = GetComponent<Terrain>();
                if (terrain != null) data = terrain.terrainData;
            }
            if (data == null) return false;
            Vector3 pos = transform.position;
            Vector3 size = data.size;
            float top = pos.y;
            Vector3 min = new Vector3(pos.x, top - Depth, pos.z);
            Vector3 max = new Vector3(pos.x + size.x, top, pos.z + size.z);
            shape = PhysicsShape.Box((min + max) * 0.5f, Quaternion.identity, (max - min) * 0.5f);
            return true;
        }
    }
}
