/*
 * Integer cell coordinate on the XZ plane, used as a dictionary key for the grid. Conversion from
 * a world position floors each axis, and value equality with a matching hash lets two coordinates
 * built separately find the same entry.
 */
using UnityEngine;

public struct GridPos
{
    public int X;
    public int Y;

    public GridPos(int x, int y)
    {
        X = x;
        Y = y;
    }

    /// <summary>
    /// World y is ignored, and realPos.y carries world z. Flooring sends negatives down: with
    /// cellSize 4, x = -0.5 gives floor(-0.125) = -1.
    /// </summary>
    public GridPos(Vector3 worldPosition, Vector3 gridOffset, float cellSize)
    {
        Vector2 realPos = new Vector2(worldPosition.x, worldPosition.z);

        float gridX = (realPos.x - gridOffset.x) / cellSize;
        X = Mathf.FloorToInt(gridX);

        float gridY = (realPos.y - gridOffset.z) / cellSize;
        Y = Mathf.FloorToInt(gridY);
    }

    public override bool Equals(object obj)
    {
        if (!(obj is GridPos))
            return false;

        GridPos other = (GridPos) obj;
        return X == other.X && Y == other.Y;
    }

    public override int GetHashCode()
    {
        // Mixes both axes with 23 and 37 so that (1,2) and (2,1) hash differently; unchecked lets
        // the products wrap.
        int hash = 23;
        unchecked
        {
            hash = hash * 37 + X;
            hash = hash * 37 + Y;
        }

        return hash;
    }

    public override string ToString()
    {
        return $"({X},{Y})";
    }

    public Vector3 ToVector3()
    {
        return new Vector3(X, 0, Y);
    }

    public static float RealDistanceSqrd(GridPos gridPos, GridPos pos)
    {
        // Squared distance counted in cells: (0,0) to (3,2) gives 9 + 4 = 13.
        return Mathf.Abs((gridPos.X - pos.X) * (gridPos.X - pos.X) + ((gridPos.Y - pos.Y) * (gridPos.Y - pos.Y)));
    }

    public bool Equals(GridPos x, GridPos y)
    {
        return x.X == y.X && x.Y == y.Y;
    }

    public int GetHashCode(GridPos obj)
    {
        return GetHashCode();
    }
}
