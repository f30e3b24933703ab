/*
 * Network event, sent to all and executed late, that lifts the held-item equipment override and
 * removes the target's motor from a vehicle, using the velocity and exit position chosen by the
 * sender. The owning side also gets the camera jump handler. A vehicle view that cannot be
 * resolved makes the event do nothing.
 */
using UnityEngine;
using BitStream = uLink.BitStream;
using NetworkView = uLink.NetworkView;
using NetworkViewID = uLink.NetworkViewID;

public class NetworkEventExitVehicle : NetworkEvent
{
    public NetworkView Vehicle;
    public Vector3 Velocity;
    public Vector3 ExitPosition;

    public NetworkEventExitVehicle()
    {
        ExecuteLate = true;
        Recipients = ENetworkEventRecipients.All;
    }

    public override void Execute(GameObject target, EEventExecutionSource source, ENetworkEventExecutionTiming timing)
    {
        CharacterMotorSimple motor = target.GetComponent<CharacterMotorSimple>();

        // -- reset the vehicle null errors
        if(Vehicle == null)
        {
            Debug.Log("Couldnt enter vehicle, network view was null");
            return;
        }
        
        EquippedHandlerBase equipment = target.GetComponent<EquippedHandlerBase>();
        // Clears only the held-item flag (weaponOnly true), so a gear override set on death stays
        // until respawn clears it.
        equipment.SetEquipOverride(false, true);
		
        Vehicle.GetComponentByInterface<VehiclePassenger>().ExitVehicle(motor, Velocity, ExitPosition);

        if (motor.networkView.isOwner)
        {
            Singleton<CameraManager>.Instance.HandleJumpNicely();
        }
    }

    protected override void WriteLocalStream(BitStream stream)
    {
        stream.WriteNetworkViewID(Vehicle.viewID);
        stream.WriteVector3(Velocity);
        // Read back in the same order: view id, velocity, exit position.
        stream.WriteVector3(ExitPosition);
    }

    protected override void ReadLocalStream(BitStream stream)
    {
        NetworkViewID id = stream.ReadNetworkViewID();
        Vehicle = Singleton<HNetworkManager>.Instance.FindView(id);
        Velocity = stream.ReadVector3();
        ExitPosition = stream.ReadVector3();
    }
}
