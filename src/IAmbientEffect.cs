/// <summary>
/// Single setter for an ambient effect's float level.
/// </summary>
public interface IAmbientEffect
{
	void SetLevel(float level);
}
