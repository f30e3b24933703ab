/*
 * Server-side growth timer that fires OnRipe once MaxGrowthTime has passed since planting, then
 * stops working. It broadcasts the planting time to clients in server time and saves it as an
 * offset from the current time. Child EffectZone components are started along with it.
 */
using uLink;
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(StructureMaster))]
public class GrowingPlantServer : SlowUpdater, IComponentSerializable {
    public float MaxGrowthTime;
    private float _timePlanted;
    [SerializeField]
    private bool _isRipe;

    public UnityEvent OnRipe;

    public override void OnNetInstantiate() {
        _timePlanted = Time.time;
        _isRipe = false;
        base.OnNetInstantiate();
        Invoke("SyncClient", 0.1f);

        var zones = GetComponentsInChildren<EffectZone>();
        for (int i = 0; i < zones.Length; i++) {
            zones[i].OnNetInstantiate();
        }
    }

    public void SyncClient() {
        // This converts local planting time to server time; planted 12 s ago gives serverTime −
        // 12. The buffered RPC is also delivered to clients that connect later.
        RPC("SyncP", uLink.RPCMode.OthersBuffered, (float)(NetworkTime.serverTime + (_timePlanted - Time.time)));
    }

    public override float SlowUpdate( float tickSizes ) {
        if (_isRipe) return 0;

        // This returns 5 on the ripening tick, 1 while still growing and 0 after ripening.
        if(Time.time - _timePlanted > MaxGrowthTime) {
            if(OnRipe != null) {
                OnRipe.Invoke();
                _isRipe = true;
            }
            return 5f;
        }
        return 1;
    }

    public void Serialize( uLink.BitStream stream ) {
        // The stored value is relative, for example −40 for a plant started 40 s ago, so it
        // survives a different Time.time on load.
        stream.WriteSingle(_timePlanted - Time.time);
    }

    public void DeSerialize( uLink.BitStream stream, string legacyClass = "" ) {
        // Reading −40 when Time.time is 5 sets _timePlanted to −35, which restores the 40 s of
        // elapsed growth.
        _timePlanted = Time.time + stream.ReadSingle();
    }
}
