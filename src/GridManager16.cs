/*
 * Converts world xz positions to ids in a 256 by 256 grid, and converts ids back to cell centres
 * at height 0.
 */
using UnityEngine;

// Grid of 256 x 256 square cells centred on the world origin; cell ids start at firstCell.
public class GridManager16
{
	private const int CELLS_PER_ROW = 256;

	private readonly int _cellSize;
	private readonly int _firstCell;

	public GridManager16(int cellSize, int firstCell)
	{
		_cellSize = cellSize;
		_firstCell = firstCell;
	}

	public int CellSize
	{
		get { return _cellSize; }
	}

	public int GetCell(Vector3 position)
	{
		// Positions past the edges clamp into the border cells. With cellSize 16, x = -20 gives
		// floor(-1.25) = -2, plus 128, which is column 126.
		int x = Mathf.Clamp(Mathf.FloorToInt(position.x / _cellSize) + CELLS_PER_ROW / 2, 0, CELLS_PER_ROW - 1);
		int z = Mathf.Clamp(Mathf.FloorToInt(position.z / _cellSize) + CELLS_PER_ROW / 2, 0, CELLS_PER_ROW - 1);
		return _firstCell + x + z * CELLS_PER_ROW;
	}

	public Vector3 GetCellCentre(int cell)
	{
		int index = cell - _firstCell;
		// The inverse of GetCell. Column 126 with size 16 gives (126 - 128 + 0.5) * 16 = -24, the
		// centre of [-32, -16).
		return new Vector3((index % CELLS_PER_ROW - CELLS_PER_ROW / 2 + 0.5f) * _cellSize, 0f, (index / CELLS_PER_ROW - CELLS_PER_ROW / 2 + 0.5f) * _cellSize);
	}
}
