/// <summary>
/// Pairs an ambient effect with the level to set it to.
/// </summary>
public class SetAmbientEffectLevelData
{
	public float Level;

	public EAmbientEffect Effect;

	public SetAmbientEffectLevelData(EAmbientEffect effect, float level)
	{
		Effect = effect;
		Level = level;
	}
}
