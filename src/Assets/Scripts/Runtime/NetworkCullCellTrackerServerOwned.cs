using UnityEngine;

public class NetworkCullCellTrackerServerOwned : MonoBehaviour
{
}
