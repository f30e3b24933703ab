/*
 * Network event that sets the target's CharacterMotorSimple run speed to the float carried in its
 * payload; it goes to all recipients except proxies and executes late.
 */
using UnityEngine;
using BitStream = uLink.BitStream;

public class NetworkEventChangePace : NetworkEvent
{
    public float NewPace;

    public NetworkEventChangePace()
    {
        ExecuteLate = true;
        Recipients = ENetworkEventRecipients.AllExceptProxy;
    }

    public override void Execute(GameObject target, EEventExecutionSource source, ENetworkEventExecutionTiming timing)
    {
        // The target must carry a CharacterMotorSimple, since the result is dereferenced directly.
        CharacterMotorSimple simpleMotor = target.GetComponent<CharacterMotorSimple>();
        simpleMotor.RunSpeed = NewPace;
    }

    protected override void WriteLocalStream(BitStream stream)
    {
        stream.WriteSingle(NewPace);
    }

    protected override void ReadLocalStream(BitStream stream)
    {
        NewPace = stream.ReadSingle();
    }
}
