using System.Collections.Generic;
using UnityEngine;

public class NetworkCullManager : Singleton<NetworkCullManager>
{
    public GridManager16 Grid;
    public const int RESERVED_GROUP_MAX = 10;

	public NetworkCullManager() : base()
    {
		Grid = new GridManager16(80, 11);
	}

	/// <summary>
	/// receive the group number that a position corresponds with
	/// </summary>
	/// <param name="position"></param>
	/// <returns></returns>
	public int GetGroupByPosition(Vector3 position)
    {
		return Grid.GetCell(position);
    }

	// The cell and the cells around it (3 x 3): a player's subscriptions.
	public List<int> GetNeighbourhood(int cell)
	{
		List<int> cells = new List<int>();
		// Stepping whole cell sizes from the centre of the cell lands inside each neighbour.
		Vector3 centre = Grid.GetCellCentre(cell);
		for (int x = -1; x <= 1; x++)
		{
			for (int z = -1; z <= 1; z++)
			{
				int neighbour = Grid.GetCell(centre + new Vector3(x * Grid.CellSize, 0f, z * Grid.CellSize));
				// Offsets that resolve to the same cell are added only once.
				if (!cells.Contains(neighbour))
				{
					cells.Add(neighbour);
				}
			}
		}
		return cells;
	}
}
