/// <summary>
/// Holds a plain integer x, y, z triple, which the constructor sets together.
/// </summary>
public struct StructureCell
{
	public int x;

	public int y;

	public int z;

	public StructureCell(int x, int y, int z)
	{
		this.x = x;
		this.y = y;
		this.z = z;
	}
}
