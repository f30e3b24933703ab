/*
 * Network event that puts an entity into its dead state. It sets health to zero, stops metabolism
 * and AI thinking, disables movement and collisions, exits any vehicle and overrides equipment. On
 * clients it also runs the death movement handler, switches to the ragdoll, stops waypoint
 * movement and hides the nametag. For the local player's own character on a non-server, it
 * switches to third person and points the camera at the ragdoll. The payload is the impact vector
 * and hit box passed to the ragdoll, and a final OnDead message is broadcast.
 */
using UnityEngine;
using BitStream = uLink.BitStream;
using Network = uLink.Network;
using NetworkView = uLink.NetworkView;

public class NetworkEventDie : NetworkEvent
{
	public Vector3 ImpactVector = Vector3.zero;
	public EHitboxItem Hitbox = EHitboxItem.None;

    public override void Execute(GameObject target, EEventExecutionSource source, ENetworkEventExecutionTiming timing)
    {
        // Replayed client ticks skip the whole body, so death side effects are not repeated when a
        // client replays ticks.
        if (source != EEventExecutionSource.ReplayTickClient)
        {
            // set health to zero.
            EntityStats stats = target.GetComponent<EntityStats>();
            if (stats != null)
            {
                IEntityFluidEffect fluidInterface = stats.GetFluidEffect(EEntityFluidEffectType.Health);
                if(fluidInterface != null)
				{
					fluidInterface.SetValue(0.0f, null);
				}
				
                stats.StopMetabolism();
            }

            AIEntity aiEntity = target.GetComponent<AIEntity>();
            if (aiEntity)
            {
                aiEntity.IsThinking = false;
            }

            // anims on client.
            if (Network.isClient)
            {
                IMovementResultHandler moveResult = target.GetComponentByInterface<IMovementResultHandler>();
                if (moveResult != null)
                {
                    moveResult.Die();
                }

                RagdollManager ragdoll = target.GetComponent<RagdollManager>();
                if (ragdoll != null)
                {
                    HitboxHistoryManager history = target.GetComponent<HitboxHistoryManager>();

                    // Stays null when there is no HitboxHistoryManager, and GoRagdoll is then
                    // called with a null hitbox transform.
                    Transform hitboxTransform = null;
                    if (history != null)
                    {
                        hitboxTransform = history.GetHitboxTransform(Hitbox);
                    }

                    NetworkView view = target.GetComponent<NetworkView>();
                    // isMine on a non-server singles out the local player's own character; other
                    // clients' copies skip the perspective change and the camera work.
                    if (view.isMine && !Network.isServer)
                    {
                        // change animations back to 3rd person.
                        target.GetComponent<CharacterAnimationInputs>().SetFirstPerson(false);
                    }

                    GameObject ragdollObject = ragdoll.GoRagdoll(hitboxTransform, ImpactVector);
                    if (view.isMine && !Network.isServer)
                    {
                        // do local camera shit.
                        Singleton<CameraManager>.Instance.HandleJumpNicely();
                        Singleton<CameraManager>.Instance.FocusRagdoll(ragdollObject);
                    }
                }
                
                // stop proxy movement.
                NetMovementDeterministicWaypointClient moveSpam = target.GetComponent<NetMovementDeterministicWaypointClient>();
                if (moveSpam != null)
                {
                    moveSpam.Stop();
                }

                // disable player nametag
                DisplayProxyName proxyName = target.GetComponent<DisplayProxyName>();
                if (proxyName != null)
                {
                    proxyName.Disable();
                }
            }
            
            CharacterMotorSimple simpleMotor = target.GetComponentByInterface<CharacterMotorSimple>();
            if (simpleMotor != null)
            {
                if (simpleMotor.InsideVehicle != null)
                {
                    // Exits at the current position pushed 1000 units straight down, with zero
                    // velocity.
                    simpleMotor.InsideVehicle.ExitVehicle(simpleMotor, Vector3.zero, simpleMotor.transform.position + Vector3.down * 1000.0f);
                }
                
                simpleMotor.DisableMovement();
            }
            
            CharacterController collider = target.GetComponentByInterface<CharacterController>();
            if (collider != null)
            {
                collider.detectCollisions = false;
            }

            EquippedHandlerBase equiptment = target.GetComponent<EquippedHandlerBase>();
            if (equiptment != null)
            {
                // Overrides both the held item and gear (weaponOnly false); NetworkEventRespawn
                // clears both with SetEquipOverride(false, false).
                equiptment.SetEquipOverride(true, false);
            }
            
            // DontRequireReceiver lets the message go out even when no component on the target
            // handles OnDead.
            target.SendMessage("OnDead", SendMessageOptions.DontRequireReceiver);
        }
    }

    protected override void WriteLocalStream(BitStream stream)
    {
        stream.WriteVector3(ImpactVector);
        // The hit box is sent as one byte, so only enum values from 0 to 255 round-trip unchanged.
        stream.WriteByte((byte)Hitbox);
    }

    protected override void ReadLocalStream(BitStream stream)
    {
        ImpactVector = stream.ReadVector3();
        Hitbox = (EHitboxItem)stream.ReadByte();
    }
}
