using UnityEngine;

public class NetworkCullCellTrackerPlayerOwned : MonoBehaviour
{
    public NetworkCullCellTrackerServerOwned Parent;

    public void SetParent(NetworkCullCellTrackerServerOwned parent)
    {
        Parent = parent;
    }
}
