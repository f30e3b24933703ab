/// <summary>
/// Accepts a liquid packet at a port and returns a float.
/// </summary>
public interface IResourcePortEndHandler
{
	float AcceptLiquid(ResourcePortData portData, LiquidPacket packet);
}
