/*
 * Owner-only event that sets whether the target's motor has a sighted weapon from its Enabled
 * field.
 */
using UnityEngine;
using BitStream = uLink.BitStream;

public class NetworkEventEnableIronsight : NetworkEvent
{
    public bool Enabled;
	
    public NetworkEventEnableIronsight()
    {
        Recipients = ENetworkEventRecipients.Owner;
    }

    public override void Execute(GameObject target, EEventExecutionSource source, ENetworkEventExecutionTiming timing)
    {
        CharacterMotorSimple motor = target.GetComponentByInterface<CharacterMotorSimple>();
        motor.HasSightedWeapon = Enabled;
    }

    /// <summary>
    /// Writes nothing, and ReadLocalStream reads nothing, so Enabled is not part of the serialized
    /// payload.
    /// </summary>
    protected override void WriteLocalStream(BitStream stream)
    {
    }

    protected override void ReadLocalStream(BitStream stream)
    {
    }
}
