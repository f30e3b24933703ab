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
}
