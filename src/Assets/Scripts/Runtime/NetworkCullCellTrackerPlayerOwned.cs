using System.Collections.Generic;
using UnityEngine;

public class NetworkCullCellTrackerPlayerOwned : uLink.MonoBehaviour
{
    public NetworkCullCellTrackerServerOwned Parent;

    private int _cell = -1;

    public void SetParent(NetworkCullCellTrackerServerOwned parent)
    {
        Parent = parent;
    }

    // Server: subscribes the player to the cells around it (3 x 3), or around its Parent while it has one (the vehicle it
    // sits in), leaving the ones it moved away from.
    private void Update()
    {
        if (!uLink.Network.isServer)
        {
            return;
        }
        NetworkCullManager cull = Singleton<NetworkCullManager>.Instance;
        int cell = cull.GetGroupByPosition(Parent != null ? Parent.transform.position : transform.position);
        if (cell == _cell)
        {
            return;
        }
        List<int> neighbourhood = cull.GetNeighbourhood(cell);
        if (_cell != -1)
        {
            foreach (int group in cull.GetNeighbourhood(_cell))
            {
                if (!neighbourhood.Contains(group))
                {
                    Singleton<HNetworkManager>.Instance.RemovePlayerFromGroup(networkView.owner, group);
                }
            }
        }
        _cell = cell;
        foreach (int group in neighbourhood)
        {
            Singleton<HNetworkManager>.Instance.AddPlayerToGroup(networkView.owner, group);
        }
    }

    // Server: a player that is gone (dead or left) leaves the cells it was subscribed to.
    private void OnDisable()
    {
        if (uLink.Network.isServer && _cell != -1)
        {
            foreach (int group in Singleton<NetworkCullManager>.Instance.GetNeighbourhood(_cell))
            {
                Singleton<HNetworkManager>.Instance.RemovePlayerFromGroup(networkView.owner, group);
            }
        }
        _cell = -1;
    }
}
