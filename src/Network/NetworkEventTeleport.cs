/*
 * Late-executing network event that moves the target to a position. On the client's standard tick
 * it also resets the view angle to the carried direction. The body rotation is never changed, and
 * any source other than the three handled does nothing.
 */
using UnityEngine;
using BitStream = uLink.BitStream;

public class NetworkEventTeleport : NetworkEvent
{
	public Vector3 TargetPosition;
	public Quaternion TargetDirection;
	
	public NetworkEventTeleport()
	{
        ExecuteLate = true;
	}
	
	public override void Execute (GameObject target, EEventExecutionSource source, ENetworkEventExecutionTiming timing)
	{
		// Server-side is always right
		if (source == EEventExecutionSource.StandardTickServer)
		{
			target.transform.position = TargetPosition;
		}
		
		// On Client-Initial, we don't want to get Send-Now taken into account
		else if (source == EEventExecutionSource.StandardTickClient)
		{
			target.transform.position = TargetPosition;
			
			FPSInputController controller = target.GetComponent<FPSInputController>();
			// Only this branch uses TargetDirection, although both position and direction are
			// always serialized.
			controller.ResetViewAngle (TargetDirection);
		}
		
		else if (source == EEventExecutionSource.ReplayTickClient)
		{
			// Unlike the equipment events, replayed client ticks still apply the position, so a
			// replay also ends at the teleport target.
			target.transform.position = TargetPosition;
		}
	}
	
	protected override void WriteLocalStream(BitStream stream)
	{
		stream.WriteVector3(TargetPosition);
		stream.WriteQuaternion(TargetDirection);
	}
	
	protected override void ReadLocalStream(BitStream stream)
	{
		TargetPosition = stream.ReadVector3();
		TargetDirection = stream.ReadQuaternion();
	}
}
