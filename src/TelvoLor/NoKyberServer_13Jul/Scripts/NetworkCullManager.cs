using System.Collections.Generic;
using UnityEngine;

public class NetworkCullManager : Singleton<NetworkCullManager>
{
    public GridManager16 Grid;
    public const int RESERVED_GROUP_MAX = 10;

    private readonly Dictionary<PlayerSession, int> _playerCells = new Dictionary<PlayerSession, int>();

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

	// Server: subscribes each spawned player to the cells around it (3 x 3), leaving the ones it moved away from.
	private void Update()
	{
		if (!uLink.Network.isServer)
		{
			return;
		}
		foreach (PlayerSession session in GameManager.Instance.GetSessions().Values)
		{
			if (session.WorldPlayerEntity == null)
			{
				continue;
			}
			int cell = GetGroupByPosition(session.WorldPlayerEntity.transform.position);
			int oldCell;
			bool had = _playerCells.TryGetValue(session, out oldCell);
			if (had && oldCell == cell)
			{
				continue;
			}
			_playerCells[session] = cell;
			if (had)
			{
				foreach (int group in GetNeighbourhood(oldCell))
				{
					if (!GetNeighbourhood(cell).Contains(group))
					{
						Singleton<HNetworkManager>.Instance.RemovePlayerFromGroup(session.Player, group);
					}
				}
			}
			foreach (int group in GetNeighbourhood(cell))
			{
				Singleton<HNetworkManager>.Instance.AddPlayerToGroup(session.Player, group);
			}
		}
	}

	private List<int> GetNeighbourhood(int cell)
	{
		List<int> cells = new List<int>();
		Vector3 centre = Grid.GetCellCentre(cell);
		for (int x = -1; x <= 1; x++)
		{
			for (int z = -1; z <= 1; z++)
			{
				int neighbour = Grid.GetCell(centre + new Vector3(x * Grid.CellSize, 0f, z * Grid.CellSize));
				if (!cells.Contains(neighbour))
				{
					cells.Add(neighbour);
				}
			}
		}
		return cells;
	}
}
