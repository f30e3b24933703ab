// Stand-in for AstarPath (A* Pathfinding Project, absent here): holds the graphs and their serialized data; no search is run, the nearest point is the point itself.
using System;
using System.IO;
using Pathfinding;
using Pathfinding.Serialization;
using UnityEngine;

public class AstarPath : MonoBehaviour
{
    public static AstarPath active;

    public AstarData astarData = new AstarData();
    public ThreadCount threadCount = ThreadCount.None;
    public PathLog logPathResults = PathLog.Normal;
    public bool limitGraphUpdates = true;

    public NavGraph[] graphs
    {
        get { return astarData.graphs; }
    }

    private void Awake()
    {
        if (active == null)
        {
            active = this;
        }
    }

    private void OnDestroy()
    {
        if (active == this)
        {
            active = null;
        }
    }

    /// <summary>
    /// Nothing is scanned here; the real Scan rebuilds every graph from the scene. ScanLoop only
    /// reports one finished Progress.
    /// </summary>
    public void Scan()
    {
        ScanLoop(null);
    }

    public void ScanLoop(Action<Progress> statusCallback)
    {
        if (statusCallback != null)
        {
            statusCallback(new Progress(1f, "Done"));
        }
    }

    /// <summary>
    /// Returns the query point itself with a null node, whereas the real GetNearest finds the
    /// closest node on the graphs.
    /// </summary>
    public NNInfo GetNearest(Vector3 position)
    {
        return new NNInfo { clampedPosition = position };
    }
}

namespace Pathfinding
{
    public enum ThreadCount
    {
        AutomaticLowLoad = -1,
        AutomaticHighLoad = -2,
        None = 0,
        One = 1,
        Two,
        Three,
        Four
    }

    public enum PathLog
    {
        None,
        Normal,
        Heavy,
        InGame,
        OnlyErrors
    }

    public struct Progress
    {
        public float progress;
        public string description;

        public Progress(float progress, string description)
        {
            this.progress = progress;
            this.description = description;
        }
    }

    public struct NNInfo
    {
        public GraphNode node;
        public Vector3 clampedPosition;

        public static explicit operator Vector3(NNInfo info)
        {
            return info.clampedPosition;
        }
    }

    public class GraphNode
    {
    }

    public abstract class NavGraph
    {
        public string name;
    }

    public class RecastGraph : NavGraph
    {
        public float minRegionSize = 3f;
        public Vector3 forcedBoundsCenter;
        public Vector3 forcedBoundsSize = new Vector3(100f, 40f, 100f);
    }

    public class AstarData
    {
        public NavGraph[] graphs = { new RecastGraph { name = "RecastGraph" } };
        public TextAsset file_cachedStartup;
        private byte[] _data;

        public RecastGraph recastGraph
        {
            get { return Array.Find(graphs, g => g is RecastGraph) as RecastGraph; }
        }

        public void SetData(byte[] data, uint checksum)
        {
            _data = data;
        }

        public byte[] GetData()
        {
            return _data;
        }

        public void DeserializeGraphs()
        {
            if (_data != null)
            {
                DeserializeGraphs(_data);
            }
        }

        /// <summary>
        /// Reads this stub's own layout, which SerializeGraphs below writes, not the zip-based
        /// graph data the A* Pathfinding Project saves, so such files cannot be read here.
        /// </summary>
        public void DeserializeGraphs(byte[] bytes)
        {
            using (var reader = new BinaryReader(new MemoryStream(bytes)))
            {
                int count = reader.ReadInt32();
                var list = new NavGraph[count];
                for (int i = 0; i < count; i++)
                {
                    list[i] = new RecastGraph
                    {
                        name = reader.ReadString(),
                        minRegionSize = reader.ReadSingle(),
                        forcedBoundsCenter = new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle()),
                        forcedBoundsSize = new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle())
                    };
                }
                graphs = list;
            }
        }

        public byte[] SerializeGraphs(SerializeSettings settings)
        {
            var stream = new MemoryStream();
            using (var writer = new BinaryWriter(stream))
            {
                var recast = Array.FindAll(graphs, g => g is RecastGraph);
                writer.Write(recast.Length);
                foreach (RecastGraph g in recast)
                {
                    writer.Write(g.name ?? string.Empty);
                    writer.Write(g.minRegionSize);
                    writer.Write(g.forcedBoundsCenter.x);
                    writer.Write(g.forcedBoundsCenter.y);
                    writer.Write(g.forcedBoundsCenter.z);
                    writer.Write(g.forcedBoundsSize.x);
                    writer.Write(g.forcedBoundsSize.y);
                    writer.Write(g.forcedBoundsSize.z);
                }
            }
            _data = stream.ToArray();
            return _data;
        }

        public void LoadFromCache()
        {
            if (file_cachedStartup != null)
            {
                SetData(file_cachedStartup.bytes, 0);
                DeserializeGraphs();
            }
        }
    }

    public struct Int2 : IEquatable<Int2>
    {
        public int x;
        public int y;

        public Int2(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        public bool Equals(Int2 other) { return x == other.x && y == other.y; }
        public override bool Equals(object obj) { return obj is Int2 other && Equals(other); }
        public override int GetHashCode() { return x * 49157 + y * 98317; }
        public override string ToString() { return "(" + x + ", " + y + ")"; }
        public static bool operator ==(Int2 a, Int2 b) { return a.Equals(b); }
        public static bool operator !=(Int2 a, Int2 b) { return !a.Equals(b); }
    }

    public class NavmeshCut : MonoBehaviour
    {
        public Vector2 rectangleSize = new Vector2(1f, 1f);
        public float height = 1f;
        public Vector3 center;

        /// <summary>
        /// Empty here; the real ForceUpdate makes the cut be rechecked and reapplied to the
        /// navmesh.
        /// </summary>
        public void ForceUpdate()
        {
        }
    }
}

namespace Pathfinding.Serialization
{
    public class SerializeSettings
    {
        public bool nodes = true;
        public bool prettyPrint;
        public bool editorSettings;

        public static SerializeSettings All
        {
            get { return new SerializeSettings { nodes = true }; }
        }

        public static SerializeSettings Settings
        {
            get { return new SerializeSettings { nodes = false }; }
        }
    }
}
