/// <summary>
/// Provides a liquid packet for a port and removes a given packet.
/// </summary>
public interface IResourcePortStartHandler
{
	LiquidPacket GetLiquidPacket(ResourcePortData portData);

	void RemoveLiquidPacket(ResourcePortData portData, LiquidPacket packet);
}
