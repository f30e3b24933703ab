// Stand-in for the A* Pathfinding Project Seeker, Path and path modifiers (absent here): a path is the straight line from start to end, delivered on the next frame (a newer request cancels the pending one).
using System;
using System.Collections;
using System.Collections.Generic;
using Pathfinding;
using Pathfinding.Util;
using UnityEngine;

public class Seeker : MonoBehaviour
{
    public Action<Path> pathCallback;

    private Path _pending;

    public Path StartPath(Vector3 start, Vector3 end)
    {
        return StartPath(start, end, null);
    }

    public Path StartPath(Vector3 start, Vector3 end, Action<Path> callback)
    {
        var path = new Path(start, end);
        _pending = path;
        StartCoroutine(Deliver(path, callback));
        return path;
    }

    private IEnumerator Deliver(Path path, Action<Path> callback)
    {
        yield return null;
        if (_pending != path)
        {
            yield break;
        }
        _pending = null;
        (callback ?? pathCallback)?.Invoke(path);
    }

    /// <summary>
    /// Empty here; the real Seeker releases its claim on the last path so that path can be
    /// recycled.
    /// </summary>
    public void ReleaseClaimedPath()
    {
    }
}

namespace Pathfinding
{
    public class Path
    {
        public bool error;
        public string errorLog = string.Empty;
        public List<Vector3> vectorPath;
        public List<GraphNode> path = new List<GraphNode>();
        public Vector3 startPoint;
        public Vector3 endPoint;

        public Path(Vector3 start, Vector3 end)
        {
            startPoint = start;
            endPoint = end;
            vectorPath = new List<Vector3> { start, end };
        }
    }

    public static class RadiusModifier
    {
        /// <summary>
        /// Returns an unchanged copy; the real modifier offsets the path around corners by the
        /// radius.
        /// </summary>
        public static List<Vector3> Apply(List<Vector3> vs, float radius, float detail)
        {
            var result = ListPool<Vector3>.Claim(vs.Count);
            result.AddRange(vs);
            return result;
        }
    }

    public static class SimpleSmoothModifier
    {
        public static List<Vector3> SmoothSimple(List<Vector3> path, bool uniformLength, float maxSegmentLength, float strength, int iterations, int subdivisions)
        {
            var result = ListPool<Vector3>.Claim(path.Count);
            result.AddRange(path);
            return result;
        }
    }
}

namespace Pathfinding.Util
{
    public static class ListPool<T>
    {
        private static readonly Stack<List<T>> Pool = new Stack<List<T>>();

        public static List<T> Claim()
        {
            lock (Pool)
            {
                return Pool.Count > 0 ? Pool.Pop() : new List<T>();
            }
        }

        public static List<T> Claim(int capacity)
        {
            var list = Claim();
            if (list.Capacity < capacity)
            {
                list.Capacity = capacity;
            }
            return list;
        }

        public static void Release(List<T> list)
        {
            list.Clear();
            lock (Pool)
            {
                Pool.Push(list);
            }
        }
    }

    public static class Memory
    {
        public static void MemSet<T>(T[] array, T value, int bytesize) where T : struct
        {
            Array.Fill(array, value);
        }
    }
}
