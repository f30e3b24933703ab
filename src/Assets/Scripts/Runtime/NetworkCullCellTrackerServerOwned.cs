using UnityEngine;

public class NetworkCullCellTrackerServerOwned : uLink.MonoBehaviour
{
    // Server: as the object moves into another cell, its view moves to that cell's group, and its nested views (a vehicle's
    // door) with it (not once NetDestroy has released its view, in the frame before its GameObject goes).
    private void Update()
    {
        if (!uLink.Network.isServer || networkView.viewID == uLink.NetworkViewID.unassigned)
        {
            return;
        }
        int cell = Singleton<NetworkCullManager>.Instance.GetGroupByPosition(transform.position);
        if (cell != Singleton<HNetworkManager>.Instance.GetObjectGroup(networkView))
        {
            Singleton<HNetworkManager>.Instance.SetObjectGroup(networkView, cell);
            NestedNetworkViews nested = GetComponent<NestedNetworkViews>();
            if (nested != null)
            {
                foreach (uLink.NetworkView view in nested.Views)
                {
                    Singleton<HNetworkManager>.Instance.SetObjectGroup(view, cell);
                }
            }
        }
    }
}
