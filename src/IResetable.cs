/// <summary>
/// Single parameterless Reset.
/// </summary>
public interface IResetable
{
	void Reset();
}
