/// <summary>
/// Pairs a fluid effect type with a float amount.
/// </summary>
public class LiquidPacket
{
    public EEntityFluidEffectType Type;
    public float Amount;
}
