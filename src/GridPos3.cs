/*
 * Integer cell coordinate in three dimensions, with readonly axes and no grid offset. Each
 * constructor floors world coordinates divided by the cell size. The optional scale stretches each
 * axis on its own, and value equality with a matching hash makes it usable as a dictionary key.
 */
using UnityEngine;

public struct GridPos3
{
    public readonly int X;
    public readonly int Y;
    public readonly int Z;

    public GridPos3(int x, int y, int z)
    {
        X = x;
        Y = y;
        Z = z;
    }

    /// <summary>
    /// Flooring rounds toward negative infinity: y = -0.1 with cellSize 1 gives Y = -1, not 0.
    /// </summary>
    public GridPos3(Vector3 worldPosition, float cellSize)
    {
        float gridX = (worldPosition.x) / cellSize;
        X = Mathf.FloorToInt(gridX);

        float gridY = (worldPosition.y) / cellSize;
        Y = Mathf.FloorToInt(gridY);

        float gridZ = (worldPosition.z) / cellSize;
        Z = Mathf.FloorToInt(gridZ);
    }

    /// <summary>
    /// The scale multiplies after the division, so the effective cell size on an axis is cellSize /
    /// scale: with cellSize 2 and scale.y 0.5, y = 5 gives floor(2.5 * 0.5) = 1, which is 4-unit
    /// cells.
    /// </summary>
    public GridPos3(Vector3 worldPosition, float cellSize, Vector3 gridScale)
    {
        float gridX = (worldPosition.x) / cellSize;
        X = Mathf.FloorToInt(gridX * gridScale.x);

        float gridY = (worldPosition.y) / cellSize;
        Y = Mathf.FloorToInt(gridY * gridScale.y);

        float gridZ = (worldPosition.z) / cellSize;
        Z = Mathf.FloorToInt(gridZ * gridScale.z);
    }

    public override bool Equals(object obj)
    {
        if (!(obj is GridPos3))
            return false;

        GridPos3 other = (GridPos3) obj;
        return X == other.X && Y == other.Y && Z == other.Z;
    }

    public override int GetHashCode()
    {
        int hash = 23;
        unchecked
        {
            // Same 23/37 mixing as GridPos, extended to a third axis.
            hash = hash * 37 + X;
            hash = hash * 37 + Y;
            hash = hash * 37 + Z;
        }

        return hash;
    }

    public override string ToString()
    {
        return $"({X},{Y},{Z})";
    }

    public Vector3 ToVector3()
    {
        return new Vector3(X, Y, Z);
    }

    /// <summary>
    /// Compares the two arguments and ignores this instance.
    /// </summary>
    public bool Equals(GridPos3 x, GridPos3 y)
    {
        return x.X == y.X && x.Y == y.Y && x.Z == y.Z;
    }
}
