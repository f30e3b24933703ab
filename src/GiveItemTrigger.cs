/*
 * On the server, gives a fixed set of items to a player whose collider's parent enters the
 * trigger, at most once per life. A per-player record of the last life index blocks repeats, and
 * an optional time-alive limit can skip the gift.
 */
using System.Collections.Generic;
using UnityEngine;

public class GiveItemTrigger : MonoBehaviour
{
    public EItemCode[] ItemCodes;
    public int[] Counts;
    public float AliveExpiryTime = -1;

    private readonly Dictionary<PlayerStatManager, int> _lastLiveGiven = new Dictionary<PlayerStatManager, int>();

    public void OnTriggerEnter(Collider hitCollider)
    {
        if (uLink.Network.isServer)
        {
            if (hitCollider.transform.parent == null)
                return;

            var player = RefTrackedBehavior<PlayerStatManager>.GetByTransform(hitCollider.transform.parent);

            if (player != null)
            {
                var lastLogGiven = 0;

                // A missing entry or a changed LifeIndex marks a new life. The index is stored
                // even when the time check fails, so re-entering later in the same life gives
                // nothing.
                if (!_lastLiveGiven.TryGetValue(player, out lastLogGiven) || lastLogGiven != player.LifeIndex)
                {
                    if (AliveExpiryTime < 0 || player.Stats.GetFluidEffect(EEntityFluidEffectType.TimeAlive).GetValue() < AliveExpiryTime)
                        GiveItems(player);
                    _lastLiveGiven[player] = player.LifeIndex;
                }
            }
        }
    }

    private void GiveItems(PlayerStatManager player)
    {
        for (var i = 0; i < ItemCodes.Length; i++)
        {
            // Counts is read by the same index, so it needs at least as many entries as ItemCodes.
            player.Storage.GiveItemServer(new ItemInstance(Singleton<GlobalItemManager>.Instance.GetItem((int) ItemCodes[i]), Counts[i]));
        }
    }
}
