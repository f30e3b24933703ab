/*
 * Destroys a plant over the network when its stats report death or overheating. Only the server
 * subscribes to stat events and acts on them. Dead is reset by OnNetInstantiate, and DieServer
 * checks it again, so NetDestroy runs at most once per life.
 */
using UnityEngine;
using uLink;
using Network = uLink.Network;

public class PlantStatManager : HurtMonoBehavior
{
    public bool Dead = false;
    private EntityStats _stats;
    public PlantEntityAesthetic[] PlantEntityAesthetics;
    public bool CheckProximity;
    public Collider[] SelfColliders;
    public float RequiredSpace = 1;
    public float ThinkSpeed = 10;

    public void Awake()
    {
        // Clients never subscribe, so the handler's own server check is a second guard.
        if (Network.isServer)
        {
            _stats = GetComponent<EntityStats>();
            _stats.OnEventPublished += StatsOnEventPublished;
        }
    }
    
    void OnNetInstantiate()
    {
        Dead = false;
    }

    void StatsOnEventPublished(EntityEventData eventData, EntityEffectSourceData sourceData)
    {
        if (!Network.isServer)
        {// no clients for now
            return;
        }

        if (!Dead)
        {
            // Only Die and Overheat end the plant. Every other event type is ignored.
            if (eventData.EventType == EEntityEventType.Die ||
                eventData.EventType == EEntityEventType.Overheat)
            {
                DieServer();
            }
        }
    }

    void DieServer()
    {
        if (Dead)
        {
            return;
        }

        Dead = true;
        HNetworkManager.Instance.NetDestroy(networkView);
    }
}
