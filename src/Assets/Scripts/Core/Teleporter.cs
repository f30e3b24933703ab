/*
 * On the server, a trigger entry by an object with a NetworkEntityManagerBase queues a teleport to
 * TargetLocation's position and rotation, scheduled NetEventFutureTickOffset after that entity's
 * current time.
 */
using Assets.Scripts.Core;
using UnityEngine;
using uLink;

public class Teleporter : HurtMonoBehavior
{
    /// <summary>
    /// Player warps to here
    /// </summary>
    public Transform TargetLocation;

    public void OnTriggerEnter(Collider other)
    {
        if (!uLink.Network.isServer)
            return;
        var nem = other.gameObject.GetComponent<NetworkEntityManagerBase>();
        if (nem == null)
            return;

        NetworkEventTeleport e = new NetworkEventTeleport()
        {
            ExecuteLate = false,
            ExecutionTime = nem.EntityTime + GameManager.Instance.NetEventFutureTickOffset,
            TargetPosition = TargetLocation.position,
            TargetDirection = TargetLocation.rotation
        };

        nem.AddEvent(e, true, -1);
    }
}
