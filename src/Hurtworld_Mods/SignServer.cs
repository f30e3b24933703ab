/*
 * Keeps a sign's label on the server and sends it to clients through a buffered UpdateSignProxy
 * RPC. Clients ask for changes with UpdateSignServer. It refuses dead players, players the usable
 * component disallows, players not authorized on an ownership stake at this position, and labels
 * over 100 characters. Accepted text is cleaned and rebroadcast. The label persists through
 * Serialize and DeSerialize, and the sign is net-destroyed on a Die event.
 */
using uLink;
using UnityEngine;
using Assets.Scripts.Core;

public class SignServer : HurtMonoBehavior, IComponentSerializable
{
    public string Label;
    private IUsable _usableBase;
    private EntityStats _stats;

    private void Awake()
    {
        _usableBase = gameObject.GetComponentByInterface<IUsable>();
        _stats = GetComponent<EntityStats>();
        _stats.OnEventPublished += StatsOnOnEventPublished;
    }

    private void StatsOnOnEventPublished(EntityEventData eventData, EntityEffectSourceData sourceData)
    {
        if(eventData.EventType == EEntityEventType.Die)
        {
            Singleton<HNetworkManager>.Instance.NetDestroy(networkView);
        }
    }

    public void OnNetInstantiate()
    {
        Label = string.Empty;
        Invalidate();
    }

    public void Invalidate()
    {
        // Removing the earlier buffered calls first means late joiners replay only the current
        // label, not every past edit.
        RemoveRPCsByName("UpdateSignProxy");
        RPC("UpdateSignProxy", uLink.RPCMode.OthersBuffered, Label);
    }

    [uLink.RPC]
    private void UpdateSignServer(string value, uLink.NetworkMessageInfo info)
    {
        if (!HasAuthority(info.sender))
        {
            Debug.Log("Client trying to do something its not allowed. 247");
            return;
        }

        var ownership = Singleton<ConstructionManager>.Instance.GetOwnerStake(transform.position);
        if (ownership != null)
        {
            var identity = Singleton<GameManager>.Instance.GetIdentity(info.sender);
            // The authorization check is skipped when no identity is found for the sender.
            if (identity != null && !ownership.AuthorizedPlayers.Contains(identity))
            {
                Singleton<AlertManager>.Instance.GenericTextNotificationServer("Alerts/Not Authorized", info.sender);
                return;
            }
        }

        // The length limit applies to the raw text, before cleanup.
        if(value.Length > 100)
        {
            return;
        }

        Label = ChatManagerServer.CleanupGeneral(value);
        Invalidate();
    }

    public void Serialize(uLink.BitStream stream)
    {
        stream.Write(Label);
    }

    public void DeSerialize(uLink.BitStream stream, string legacyClass = "")
    {
        Label = stream.ReadString();
        // Rebroadcasts so that clients also see a label restored from saved data.
        Invalidate();
    }

    private bool HasAuthority(uLink.NetworkPlayer player)
    {
        var entity = GameManagerUtilities.GetPlayerEntity(player);
        var stats = entity.GetComponent<PlayerStatManager>();
        if (stats.Dead)
        {
            return false;
        }

        if (_usableBase == null)
        {
            Debug.LogError("User trying to get permissions on storage without usable");
            return false;
        }
        return _usableBase.IsAllowed(stats.InteractServer);
    }
}
