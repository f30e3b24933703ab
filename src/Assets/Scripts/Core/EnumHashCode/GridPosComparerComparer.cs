/*
 * Treats two GridPos values as equal when both X and Y match.
 */
using System.Collections.Generic;

public class GridPosComparerComparer : IEqualityComparer<GridPos>
{
    public bool Equals(GridPos x, GridPos y)
    {
        return x.X == y.X && x.Y == y.Y;
    }

    public int GetHashCode(GridPos obj)
    {
        int hash = 23;
        // For X=1, Y=2: 23*37+1=852, then 852*37+2=31526.
        hash = hash * 37 + obj.X;
        hash = hash * 37 + obj.Y;
        return hash;
    }
}
