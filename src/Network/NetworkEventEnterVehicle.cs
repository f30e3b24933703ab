/*
 * Network event, sent to all and executed late, that seats the target's motor in a vehicle
 * identified by a network view id. A target in an emote, or a view that could not be resolved, is
 * ignored. A successful entry sets the equipment override for the held item only. For the owning
 * side it also zeroes the movement offset and calls the camera's jump handler.
 */
using UnityEngine;
using BitStream = uLink.BitStream;
using NetworkView = uLink.NetworkView;
using NetworkViewID = uLink.NetworkViewID;

public class NetworkEventEnterVehicle : NetworkEvent
{
    public NetworkView Vehicle;
    /// <summary>
    /// Kept after reading so the log can report which view id failed to resolve when Vehicle is
    /// null.
    /// </summary>
    private NetworkViewID _viewId;

    public NetworkEventEnterVehicle()
    {
        ExecuteLate = true;
        Recipients = ENetworkEventRecipients.All;
    }

    public override void Execute(GameObject target, EEventExecutionSource source, ENetworkEventExecutionTiming timing)
    {
        // bail if our motor is in an emote
        Emotes.EmoteManagerCommon emote = target.GetComponent<Emotes.EmoteManagerCommon>();
        if (emote != null && emote.CurrentlyEmoting)
        {
            return;
        }
        
        CharacterMotorSimple simpleMotor = target.GetComponent<CharacterMotorSimple>();

        // -- reset the vehicle null errors
        if(Vehicle == null)
        {
            Debug.Log("Couldnt enter vehicle, network view was null " + _viewId.id);
            return;
        }
        
        // Equipment is overridden only when VehiclePassenger reports that the entry succeeded.
        bool didEnterVehicle = Vehicle.GetComponent<VehiclePassenger>().EnterVehicle(simpleMotor);
        if (didEnterVehicle)
        {
            // set equip override.
            EquippedHandlerBase equipment = target.GetComponent<EquippedHandlerBase>();
            equipment.SetEquipOverride(true, true);
        }
        

        // isOwner limits the offset reset and camera call to the side that owns this character.
        if (simpleMotor.networkView.isOwner)
        {
            if (didEnterVehicle)
            {
                simpleMotor.GetComponent<NetMovementClientOwner>().OffsetTransform.localPosition = Vector3.zero;
                Singleton<CameraManager>.Instance.HandleJumpNicely();
            }
        }
    }

    protected override void WriteLocalStream(BitStream stream)
    {
        stream.WriteNetworkViewID(Vehicle.viewID);
    }

    protected override void ReadLocalStream(BitStream stream)
    {
        _viewId = stream.ReadNetworkViewID();
        // The lookup result is not checked here; Execute guards against a null Vehicle before
        // using it.
        Vehicle = Singleton<HNetworkManager>.Instance.FindView(_viewId);
    }
}
