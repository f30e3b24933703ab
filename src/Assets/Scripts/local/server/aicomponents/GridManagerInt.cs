using UnityEngine;

// Square grid over the xz plane covering [min, max) on both axes; a cell is x + z * row length.
public class GridManagerInt
{
    public readonly float GRID_SIZE;

    private readonly int _min;
    private readonly int _cellsPerRow;

    public GridManagerInt(float cellSize, int min, int max)
    {
        GRID_SIZE = cellSize;
        _min = min;
        _cellsPerRow = Mathf.CeilToInt((max - min) / cellSize);
    }

    public int GetOffset(int x, int z)
    {
        return x + z * _cellsPerRow;
    }

    public int GetCell(Vector3 position)
    {
        int x = Mathf.FloorToInt((position.x - _min) / GRID_SIZE);
        int z = Mathf.FloorToInt((position.z - _min) / GRID_SIZE);
        return GetOffset(x, z);
    }

    public Vector2 GetCellCenter(int cell)
    {
        int x = cell % _cellsPerRow;
        int z = cell / _cellsPerRow;
        return new Vector2(_min + (x + 0.5f) * GRID_SIZE, _min + (z + 0.5f) * GRID_SIZE);
    }
}
