/*
 * When its networked object is destroyed, a non-server instance plays a rock puff at this position
 * if an effect manager exists.
 */
using UnityEngine;

public class RockResourceNode : MonoBehaviour
{
    private void OnNetDestroy()
    {
        if (!global::uLink.Network.isServer && Singleton<EffectManager>.HasInstance())
        {
            Singleton<EffectManager>.Instance.PuffRock(base.transform.position);
        }
    }
}
