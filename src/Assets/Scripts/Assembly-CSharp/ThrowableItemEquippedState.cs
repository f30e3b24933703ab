/// <summary>
/// Per-equip state: charge amount, charging flags, reload timer, cancel flag.
/// </summary>
public class ThrowableItemEquippedState : ItemBaseEquippedState
{
	public float Charge;

	public bool IsCharging;

	public bool LastCharging;

	public float ReloadTimer;

	public bool IsCancelling;
}
