/*
 * Client mirror of an ownership stake. It waits for the server's buffered UpdateStateClient sync
 * and then counts the resource and deauth timers down locally between syncs. Once synced,
 * SlowUpdate enables the stake's storage only while deauth time remains. Below SmokeTime it also
 * starts smoke and sounds both horns every HornTime seconds. The other methods send the player's
 * authorize, deauthorize, spawn, rename and status requests to the server, which answers status
 * queries through SyncTerritoryStatus.
 */
using System;
using System.Linq;
using Assets.Scripts.Core;
using UnityEngine;
using UnityEngine.UI;

public class OwnershipStakeClient : SlowUpdater
{
    #region Inspector Members

    public string AuthorizedPlayersClient;

    public bool IsAuthorised;

    public bool IsSpawn;

    public string TerritoryName;

    public VoidEventHandler Invalidated;

    public IStorable Storage;

    public float TimeTilNextResource = 0;

    public float TimeTilDeauth = float.MaxValue;

    public ParticleSystem ParticleSystem;

    public Text ProxyName;

    /// <summary>
    /// This value is static, so the latest sync from any stake sets it for all stakes; with 3600 s
    /// per resource, DestroyTime is 1800 s and SmokeTime is clamped to 1200 s.
    /// </summary>
    public static float TimePerResource = 0 ;

    public static float DestroyTime
    {
        get { return Math.Max(TimePerResource/2, 300f); }
    }

    public static float SmokeTime
    {
        get { return Mathf.Clamp(TimePerResource/2, 300f, 1200f); }
    }

    public float HornTime = 60f;

    #endregion

    #region Private Member Variables

    private bool _hasReceivedSync = false;
    public AudioSource CloseHorn;
    public AudioSource DistantHorn;

    private float _lastHorn;

    #endregion

    #region MonoBehaviour Methods

    public void Awake()
    {
        Storage = gameObject.GetComponentByInterface<IStorable>();

		if (Storage == null)
			Debug.LogError ("Storage was null!");
    }

    public void OnEnable()
    {
        _hasReceivedSync = false;
        ParticleSystem.Play();
        ParticleSystem.SetEmissionRate(0);
    }
    #endregion

    #region Client RPC's

    [uLink.RPC]
    public void UpdateStateClient(string authorized, string territoryName, float timeTilNextResource, float timeTilDeauth, float timePerResource)
    {
        // The server sends this RPC with OthersBuffered, so a call arriving on a server is
        // rejected.
        if (uLink.Network.isServer)
        {
            Debug.LogError("Received client sync on server!",this);
            return;
        }

        TimeTilNextResource = timeTilNextResource;
        TimeTilDeauth = timeTilDeauth;
        TerritoryName = territoryName;
        ProxyName.text = TerritoryName;
        AuthorizedPlayersClient = authorized;
        TimePerResource = timePerResource;
        if (Invalidated != null)
            Invalidated();
        _hasReceivedSync = true;
    }

    #endregion

    public override float SlowUpdate(float tickSizes)
    {
        // Before the first sync the timers hold no server data, so nothing is counted down or
        // toggled.
        if(!_hasReceivedSync)
            return 0;

        if (!ParticleSystem.isPlaying)
            ParticleSystem.Play();
 
        TimeTilNextResource = Mathf.Max(TimeTilNextResource - tickSizes,0);
        // Only the resource timer is clamped at zero; TimeTilDeauth can go negative, and that is
        // what disables the storage below.
        TimeTilDeauth = TimeTilDeauth - tickSizes;

        ParticleSystem.SetEmissionRate(TimeTilDeauth < SmokeTime ? 0.5f : 0);
        Storage.SetEnabled(TimeTilDeauth > 0);

        if (TimeTilDeauth < SmokeTime)
        {
            // _lastHorn starts at 0, so the horns sound on the first tick under SmokeTime and then
            // again once HornTime has been counted down in tick sizes.
            if (_lastHorn <= 0)
            {
                DistantHorn.Play();
                CloseHorn.Play();
                _lastHorn = HornTime;
            } else
            {
                _lastHorn -= tickSizes;
            }
        }

        return 2;
    }

    public void UpdateTerritoryStatus()
    {
        RPC("RPCGetTerritoryStatus", uLink.RPCMode.Server);
    }

    [uLink.RPC]
    public void SyncTerritoryStatus(bool isAuth,bool isSpawn, uLink.NetworkMessageInfo info)
    {
        IsAuthorised = isAuth;
        IsSpawn = isSpawn;
    }

    public void AuthorizeMe()
    {
        RPC("AuthorizeServer", uLink.RPCMode.Server);
    }

    public void SetSpawn()
    {
        RPC("SetSpawnServer", uLink.RPCMode.Server,true);
    }

    public void RemoveSpawn()
    {
        RPC("SetSpawnServer", uLink.RPCMode.Server, false);
    }

    public void DeauthorizeMe()
    {
        RPC("DeauthorizeServer", uLink.RPCMode.Server);
    }

    public void ChangeTerritoryName(string newName)
    {
        RPC("ChangeTerritoryNameServer", uLink.RPCMode.Server, newName);
    }

	[ContextMenu("Check IsInRock?")]
	public void RockCheck()
	{
		if (PhysicsHelpers.IsInRock (transform.position, true))
			Debug.Log ("this stake is in the rock!", gameObject);
		else
			Debug.Log ("stake isn't in rock", gameObject);
	}
}
