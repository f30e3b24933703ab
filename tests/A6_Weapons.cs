using UnityEngine;
using Xunit;

// A6: antilag verification of hit claims against the hitbox history the server's player tick writes.
public class A6_Weapons
{
    [Fact]
    public void HitClaimsAreVerifiedAgainstTheRecordedHitboxHistory()
    {
        PlayerProcess client;
        PlayerStatManager player = A4_Stats.Join(out client);
        using (client)
        {
            var history = player.GetComponent<HitboxHistoryManager>();
            var entity = player.GetComponent<NetworkEntityManagerBase>();
            Assert.True(Game.StepUntil(() => entity.EntityTime > 60, 20));
            // the latest tick the server recorded (ticks follow the client's input, so times can be skipped)
            int then = entity.EntityTime - 1;
            Collider collider;
            while (history.GetRowData(then, EHitboxItem.Head, out collider) == null) then--;
            // aimed at the head where it was then (it may have moved since)
            Vector3 origin = history.GetRowData(then, EHitboxItem.Head, out collider).Position - Vector3.forward * 5f;
            HitInfo hit;
            Vector3 offset;
            EHitboxItem item;

            Assert.True(history.VerifyHit(then, EHitboxItem.Head, origin, Vector3.forward, out hit, out offset));
            Assert.True(history.VerifyHitAny(then, origin, Vector3.forward, out hit, out offset, out item));
            Assert.Equal(EHitboxItem.Head, item);
            // a claim passing beside the recorded pose, or naming a hitbox the entity lacks, is refused
            Assert.False(history.VerifyHit(then, EHitboxItem.Head, origin + Vector3.up, Vector3.forward, out hit, out offset));
            Assert.False(history.VerifyHit(then, EHitboxItem.LeftFoot, origin, Vector3.forward, out hit, out offset));
            // a claim for a time not yet recorded is refused
            Assert.False(history.VerifyHit(entity.EntityTime + 50, EHitboxItem.Head, origin, Vector3.forward, out hit, out offset));
        }
    }
}
