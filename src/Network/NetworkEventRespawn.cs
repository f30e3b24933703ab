/*
 * Network event that brings a dead entity back. On every source except replayed client ticks, it
 * moves the target to the spawn position and resets stats, ragdoll, animation, perspective,
 * collisions, emote and equipment override. Only the client's standard tick resets the view angle
 * and, for the local player, refocuses the camera in first person. Only the server's standard tick
 * hands out starting loot. The nametag, status effects and movement are restored on every
 * execution, including replays.
 */
using UnityEngine;
using BitStream = uLink.BitStream;
using Network = uLink.Network;
using NetworkView = uLink.NetworkView;

public class NetworkEventRespawn : NetworkEvent
{
    public Vector3 TargetPosition;
    public Quaternion TargetDirection;

    public override void Execute(GameObject target, EEventExecutionSource source, ENetworkEventExecutionTiming timing)
    {
        // Fetched before the replay check because the motor is also used at the end, which runs
        // for every source; the target must have one.
        CharacterMotorSimple simpleMotor = target.GetComponent<CharacterMotorSimple>();
        if (source != EEventExecutionSource.ReplayTickClient)
        {
            target.transform.position = TargetPosition;
            // Body rotation is reset to identity; the requested facing is applied only to the view
            // angle on the client.
            target.transform.rotation = Quaternion.identity;

            PlayerStatManager statManager = target.GetComponent<PlayerStatManager>();
            if (statManager != null)
            {
                // Passes EntityTime + 5 as the suspension point, so at entity time 100 the value
                // passed is 105.
                statManager.SuspendStatTriggers(statManager.EntityManager.EntityTime + 5);
                statManager.TriggerPaceChange(true);
                statManager.Dead = false;
				
                // The respawn callback is optional and is invoked only when something is assigned.
                if (statManager.OnPlayerRespawned != null)
                {
                    statManager.OnPlayerRespawned(TargetPosition);
                }

            }
            simpleMotor.State.IsCrouching = false;

            // put them back in 3rd person
            RagdollManager ragdoll = target.GetComponent<RagdollManager>();
            if (ragdoll != null)
            {
                ragdoll.GoNormal();
            }

            EntityStats stats = target.GetComponent<EntityStats>();
            if (stats != null)
            {
                stats.StartMetabolism();
            }

            CharacterAnimationInputs inputs = target.GetComponent<CharacterAnimationInputs>();
            if (inputs != null)
            {
                inputs.Respawn();
            }

            CharacterMotorSimple simple = target.GetComponent<CharacterMotorSimple>();
            if (simple != null)
            {
                simple.State.Perspective = EPerspective.FirstPerson;
            }

            CharacterController collider = target.GetComponentByInterface<CharacterController>();
            if (collider != null)
            {
                collider.detectCollisions = true;
            }

            // end an emote if playing one
            Emotes.EmoteManagerServer emote = target.GetComponent<Emotes.EmoteManagerServer>();
            if(emote)
            {
                emote.EndEmoteServer(true);
            }

            EquippedHandlerBase equipment = target.GetComponent<EquippedHandlerBase>();
            if (equipment != null)
            {
                // Clears both item and gear overrides, undoing the (true, false) set by
                // NetworkEventDie.
                equipment.SetEquipOverride(false, false);
            }
        }
        
        // Redundant "isMine" check. Because Proxies can only valid Server and Client-side when Server-Replaying
        //    so we use StandardTickServer and StandardTickClient to avoid that problem.
        if (source == EEventExecutionSource.StandardTickClient)
        {
            FPSInputController controller = target.GetComponent<FPSInputController>();
            controller.ResetViewAngle (TargetDirection);
            
            NetworkView view = target.GetComponent<NetworkView>();
            if (view.isMine && !Network.isServer)
            {
                Singleton<CameraManager>.Instance.FocusPlayer(target);
				Singleton<CameraManager>.Instance.SetPerspective(EPerspective.FirstPerson);
            }
        }
        
        if (source == EEventExecutionSource.StandardTickServer)
        {
            Inventory inventory = target.GetComponent<Inventory>();
            if (inventory != null)
            {
                // Limited to the server tick so clients never grant starting loot themselves.
                inventory.GiveStartingLoot();
            }
        }

        //Reenable player nametag
        DisplayProxyName proxyName = target.GetComponent<DisplayProxyName>();
        if (proxyName != null)
        {
            proxyName.Enable();
        }

        // reset status effects.
        IBinaryEffectManager statusEffects = target.GetComponentByInterface<IBinaryEffectManager>();
        // The Equals(null) test catches a destroyed Unity component that the plain interface !=
        // null check still sees as non-null.
        if(statusEffects != null && !statusEffects.Equals(null))
        {
            statusEffects.Reset();
        }
        
        // Velocity is zeroed before movement is re-enabled so no earlier velocity carries into the
        // restored movement.
        simpleMotor.CurrentVelocity = Vector3.zero;
        simpleMotor.EnableMovement();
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
