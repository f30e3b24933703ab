using UnityEngine;
using uLink;

/// <summary>
/// Client proxy for a world item. It runs TickOffset ticks behind the server, and EntityTimeFluid
/// moves smoothly between the P and R updates.
/// </summary>
public class NetworkEntityManagerWorldItemProxy : NetworkEntityManagerBase
{
    /// <summary>
    /// How far ahead of the state we know about will be project on average (in ms)
    /// </summary>
    [Tooltip("How far ahead of the state we know about will be project on average (in ms)")]
	public float PredictionAmount = -0.1f;

    /// <summary>
    /// How fast we change our target tick when our pick fluctuates (in ticks per second)
    /// </summary>
    [Tooltip("How fast we change our target tick when our pick fluctuates (in ticks per second)")]
	public float MaxFluctuationShift = 0.0015f;

    /// <summary>
    /// How many ticks this object runs behind the server
    /// </summary>
    [Tooltip("How many ticks this object runs behind the server")]
    public float TickOffset = 4f;

    /// <summary>
    /// Make this component ignore enabling/disabling renderers so they can be managed by something else
    /// </summary>
    [Tooltip("Make this component ignore enabling/disabling renderers so they can be managed by something else")]
    public bool IgnoreRenderers = false;



	private NetMovementRigidBodyProxy _movement;
	
	private Renderer[] _renderers;
	
	private double _lastFrameNetworkTime;
	
	private double _desiredTick;
	
	private bool _isStarted;

	public void Awake ()
	{
		_renderers = GetComponentsInChildren<Renderer>();
    }

	protected override void NetworkStart ()
	{
		base.NetworkStart ();
		_movement = GetComponent<NetMovementRigidBodyProxy>();



		// Far in the past, so the first frame's step hits the one-tick cap in RefreshCurrentTick.
		_lastFrameNetworkTime = -9999;
		
		_isStarted = false;

        // Renderers stay hidden until the first server update that starts the proxy in P or R.
        if (!IgnoreRenderers)
        {
            for (int i = 0; i < _renderers.Length; i++)
            {
                _renderers[i].enabled = false;
            }
        }
    }
	
	public override void Tick (){}

    public override void NetworkUpdate(double amount)
    {
        
    }



	public void Update ()
	{
		RefreshCurrentTick();
        
		// Whole ticks are applied one at a time, so no event tick is skipped when the fluid time
		// jumps ahead.
		int idealTime = (int)EntityTimeFluid;
        while (idealTime > EntityTime)
        {
            EntityTime++;

            ApplyEvents(EntityTime, EEventExecutionSource.StandardTickProxy);
        }
       
		// Movement is not driven until a server update has started the proxy.
		if (_isStarted)
        {
            _movement.UpdateToTick(EntityTimeFluid);
        }
	}

	private void RefreshCurrentTick ()
	{
		// fast forward in time based on our current estimated tick rate
		double currentTime = NetworkTime.localTime;
		// The frame gap times 20 gives ticks. For example, a 0.025 s frame advances 0.5 ticks. The
		// step is capped at one tick so a long stall can't leap ahead.
		double clientTickAmount = (currentTime - _lastFrameNetworkTime) * 20;
		if (clientTickAmount > 1)
		{
			clientTickAmount = 1;
		}

		EntityTimeFluid += clientTickAmount;
		_desiredTick += clientTickAmount;
		
		// estimate the server time
		_lastFrameNetworkTime = currentTime;
		
		// By fast forwarding in time, we drift back towards the desired tick (so we're getting new
		// ticks from the server that we're just dropping because it conveniently fits with our latest
		// update. This handles cases where server ticks are appraoching at random times, so sometimes
		// a 2nd tick arrives. We need to not allow the 2nd tick to cause the 1st tick to run, lest we
		// become inconsistent

		double ticksBehind = _desiredTick - EntityTimeFluid;

		// if we're too far behind, something got really out of whack and we want to snap
		if (ticksBehind > 60)
		{
			EntityTimeFluid = _desiredTick;
		}
		else
		{
			// The gap is scaled by this frame's step. For example, 2 ticks behind with a 0.5 step
			// adds 1 tick. A negative gap pulls time back.
			EntityTimeFluid = EntityTimeFluid + ticksBehind * clientTickAmount;
		}
	}



    /// <summary>
    /// The target is the server tick minus TickOffset minus one. An update at tick 100 with an
    /// offset of 4 targets tick 95.
    /// </summary>
    private void RecalculateTargetTime (int time, NetworkMessageInfo info)
	{
		// note: it is actuall 4 ticks. Since we don't know there really is no way to tell, as the server
		// would need to send the latency measurement with the tick update, which is pointless
		_desiredTick = time - TickOffset - 1;
    }



	[RPC]
	public void P (BitStream stream, NetworkMessageInfo info)
	{
		int updateTime = stream.ReadInt32();
		
		RecalculateTargetTime(updateTime, info);

		_movement.ReadServerUpdate(updateTime, false, stream, info);

		// P starts the proxy only once movement reports ready; R starts it regardless.
		if (!_isStarted && _movement.IsReady())
		{
            if (!IgnoreRenderers)
            {
                for (int i = 0; i < _renderers.Length; i++)
                {
                    _renderers[i].enabled = true;
                }
            }
            _isStarted = true;


			// Snap straight to the target instead of drifting up from the start value.
			EntityTimeFluid = _desiredTick;
		}
        
		// The frame time was just refreshed, so this adds almost no time and mainly applies the
		// ticks now due.
		Update();
	}

	[RPC]
	public void R (BitStream stream, NetworkMessageInfo info)
	{
		int updateTime = stream.ReadInt32();
		
		RecalculateTargetTime(updateTime, info);
		
		_movement.ReadServerUpdate(updateTime, true, stream, info);
		
		Update();

		if (!_isStarted)
		{
            if (!IgnoreRenderers)
            {
                for (int i = 0; i < _renderers.Length; i++)
                {
                    _renderers[i].enabled = true;
                }
            }
            _isStarted = true;


			// Update has already run this call, so the movement is moved to the snapped tick
			// directly.
			EntityTimeFluid = _desiredTick;
			

			_movement.UpdateToTick(EntityTimeFluid);
		}
	}

    [RPC]
    public void CUR(BitStream stream, NetworkMessageInfo info)
    {

    }


}
