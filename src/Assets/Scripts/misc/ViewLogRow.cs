/// <summary>
/// One log row: a creation time and its description text.
/// </summary>
public class ViewLogRow
{
	public float CreateTime;

	public string Description;
}
