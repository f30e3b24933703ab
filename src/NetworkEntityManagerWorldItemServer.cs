/*
 * Runs the server side of a rigid-body world item on a 0.05-second tick paced by FixedUpdate: each
 * tick advances entity time, applies events and steps movement, then may send proxies an
 * unbuffered P update or a buffered R rest update. Changes to ProxyTicksPerUpdate are noticed on
 * the next tick and broadcast as a buffered CUR call.
 */
using UnityEngine;
using uLink;

public class NetworkEntityManagerWorldItemServer : NetworkEntityManagerBase {
	

	
	private NetMovementRigidBodyServer _movement;


	
	private int _proxyLastUpdateTime;

	public int ProxyTicksPerUpdate = 3;
    private int _proxyTicksPerUpdateLast = 1;
	



    private int _fixedUpdateSkipsLeft;
    private int _fixedUpdateSkip;
	
	public void Awake ()
	{
		_movement = GetComponent<NetMovementRigidBodyServer>();
        // Physics steps skipped between ticks. With fixedDeltaTime 0.02, 0.05/0.02 = 2.5, which
        // Mathf.RoundToInt rounds to even (2); minus one gives one skip, so there is a tick every
        // second physics step.
        _fixedUpdateSkip = Mathf.RoundToInt(0.05f / Time.fixedDeltaTime) - 1;
    }

	protected override void NetworkStart ()
	{
		base.NetworkStart ();

        ChangeProxyUpdateRate();

        _proxyLastUpdateTime = 0;
	}
    
    private void ChangeProxyUpdateRate()
    {
        // Removing the old buffered CUR first leaves only the newest rate in the buffer for
        // clients that connect later.
        RemoveRPCsByName("CUR");
        RPC("CUR", uLink.RPCMode.AllBuffered, ProxyTicksPerUpdate);
        _proxyTicksPerUpdateLast = ProxyTicksPerUpdate;

    }

    public void FixedUpdate()
    {
        if (_fixedUpdateSkipsLeft <= 0)
        {
            Tick();
            SendProxyUpdate();

            _fixedUpdateSkipsLeft = _fixedUpdateSkip;
        }
        else
        {
            _fixedUpdateSkipsLeft--;
        }
    }

    public override void NetworkUpdate(double amount)
    {
        
    }

    public override void Tick()
    {
        if (ProxyTicksPerUpdate != _proxyTicksPerUpdateLast)
        {
            ChangeProxyUpdateRate();
        }

        float delta = 0.05f;

        EntityTime++;
  
        ApplyEvents(EntityTime, EEventExecutionSource.StandardTickProxy);

        _movement.Tick(delta);
    }


    private void SendProxyUpdate()
	{
		// Limits P sends to one per ProxyTicksPerUpdate ticks, counted from the last P send.
		if (EntityTime - _proxyLastUpdateTime < ProxyTicksPerUpdate)
		{
			return;
		}
		
		if (_movement.NeedsProxyUpdate && !_movement.NeedsRestUpdate)
		{
			BitStreamPooled stream = Singleton<HNetworkManager>.Instance.BitStreamPool.GetFrameLease();
			stream.Stream.WriteInt32(EntityTime);
			_movement.WriteProxyUpdate(stream.Stream);
            RPCS("P", uLink.RPCMode.Others, false, stream);
			
			_proxyLastUpdateTime = EntityTime;
		}
		
		if (_movement.NeedsRestUpdate)
		{
			BitStreamPooled stream = Singleton<HNetworkManager>.Instance.BitStreamPool.GetStream();
			stream.Stream.WriteInt32(EntityTime);
			_movement.WriteRestUpdate(stream.Stream);
			// Only the newest rest state stays buffered, so a client that connects later gets just
			// one R.
			RemoveRPCsByName("R");
            RPCS("R", uLink.RPCMode.All, true, stream);

            // The pooled stream is returned only once nothing still references it.
            if (!stream.HasReference())
            {
                Singleton<HNetworkManager>.Instance.BitStreamPool.Release(stream);
            }
        }
	}
}
