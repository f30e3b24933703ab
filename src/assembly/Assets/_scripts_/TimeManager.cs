/*
 * Keeps a shared game clock derived from server network time, where game time is
 * ServerStartGameTime plus real elapsed time multiplied by TimeScale. The server pushes its clock
 * parameters as a buffered RPC whenever they change and resends them every 300 seconds while
 * hosting; clients also request them on reaching ClientReady. Each change rebuilds a bias curve
 * that maps clock hours so the day part of the cycle spans hours 6 to 18. The current time is
 * cached for one frame.
 */
using System.Collections;
using uLink;
using UnityEngine;
using UnityEngine.Events;

public class TimeManager : Singleton<TimeManager>
{
    /// <summary>
    /// Day and night lengths are real seconds in one full game day, so their sum sets TimeScale.
    /// </summary>
    [SerializeField]
    private float _dayLength = 900f;

    [SerializeField]
    private float _initialTimeOffset = 22000f;

    [SerializeField]
    private float _nightLength = 420f;

    private GameTime _currentGameTime;

    private bool _hasCache;

    /// <summary>
    /// Starts as identity on 0 to 24 and stays so until the first parameter change rebuilds it.
    /// </summary>
    private AnimationCurve _biasedTimeCurve = AnimationCurve.Linear(0f, 0f, 24f, 24f);

    private double _serverStartRealTime;

    public UnityEvent OnTimeParametersUpdated;

    public GameTime ServerStartGameTime;

    public bool UpdateClientTime;

    public float DayLength
    {
        get
        {
            return this._dayLength;
        }
        set
        {
            // Nearly equal values are ignored; otherwise the curve is rebuilt and, on the server,
            // clients are updated.
            if (Mathf.Approximately(this._dayLength, value))
            {
                return;
            }
            this._dayLength = value;
            this.InvalidateTimeParamters();
        }
    }

    public float NightLength
    {
        get
        {
            return this._nightLength;
        }
        set
        {
            if (Mathf.Approximately(this._nightLength, value))
            {
                return;
            }
            this._nightLength = value;
            this.InvalidateTimeParamters();
        }
    }

    public float TimeScale
    {
        get
        {
            // Game seconds per real second: the defaults 900 + 420 = 1320 give 86400 / 1320 ≈
            // 65.45.
            return 86400f / (this.DayLength + this.NightLength);
        }
    }

    public float DayLengthInRealMinutes
    {
        get
        {
            // With the default lengths, 1440 / 65.45 ≈ 22 real minutes per game day.
            return 1f / this.TimeScale * 60f * 24f;
        }
    }

    public float InitialTimeOffset
    {
        get
        {
            return this._initialTimeOffset;
        }
        set
        {
            if (!Mathf.Approximately(this._initialTimeOffset, value))
            {
                this._initialTimeOffset = value;
                // Resetting the start time restarts the game clock from the new offset, still
                // counted from the same real start time.
                this.ServerStartGameTime = new GameTime(this._initialTimeOffset);
                this.UpdateClientTime = true;
                this.InvalidateTimeParamters();
            }
        }
    }

    public TimeManager()
    {
    }

    public override void Awake()
    {
        base.Awake();
        this.ServerStartGameTime = new GameTime(this._initialTimeOffset);
        // Elapsed game time is counted from this server-time baseline.
        this._serverStartRealTime = global::uLink.NetworkTime.serverTime;
        Singleton<GameManager>.Instance.OnGameStateChange += new GameManager.GameStateChangeEvent(this.OnGameStateChange);
        // Registered in Awake so that every later parameter change also rebuilds the bias curve.
        this.OnTimeParametersUpdated.AddListener(new UnityAction(this.UpdateBiasCurve));
        this.StartCoroutine(this.Heartbeat());
    }

    private IEnumerator Heartbeat()
    {
        WaitForSeconds waiter = new UnityEngine.WaitForSeconds(300f);
        while (true)
        {
            // Sends unbuffered to current peers only, letting connected clients correct drift
            // while late joiners rely on the buffered copy.
            yield return waiter;
            if (global::uLink.Network.isServer)
            {
                if (Singleton<GameManager>.Instance.GameState == EGameState.Hosting)
                {
                    this.RPC("RPCUpdateClientClock", global::uLink.RPCMode.Others, this._serverStartRealTime, this.InitialTimeOffset, this._dayLength, this._nightLength);
                }
            }
        }
    }

    public void UpdateBiasCurve()
    {
        TimeManager.ApplyTimeBias(ref this._biasedTimeCurve, this.DayLength, this.NightLength);
    }

    public float GetBiasedTime()
    {
        // Converts the day fraction to an hour from 0 to 24, then remaps it through the bias
        // curve.
        return this._biasedTimeCurve.Evaluate(this.GetCurrentGameTime().DayPercentage * 24f);
    }

    public bool GetIsDay()
    {
        return Mathfx.Between(this.GetBiasedTime(), 6f, 18f);
    }

    public GameTime GetCurrentGameTime()
    {
        // The first call each frame computes the time; later calls reuse it until LateUpdate
        // clears the flag.
        if (!this._hasCache)
        {
            this._currentGameTime = this.GetGameTimeFromOffset();
        }
        this._hasCache = true;
        return this._currentGameTime;
    }

    public static void ApplyTimeBias(ref AnimationCurve curve, float dayLengthInMinutes, float nightLengthInMinutes)
    {
        // With the defaults, dayFraction = 900 / 1320 ≈ 0.68, so sunrise is at hour 12 - 8.18 ≈
        // 3.82 and sunset at 20.18; these map to 6 and 18.
        float dayFraction = dayLengthInMinutes / (dayLengthInMinutes + nightLengthInMinutes);
        float sunriseHour = 12f - dayFraction / 2f * 24f;
        float sunsetHour = 12f + dayFraction / 2f * 24f;
        Keyframe[] keyframeArray = new Keyframe[] { new Keyframe(0f, 0f), new Keyframe(sunriseHour, 6f), new Keyframe(sunsetHour, 18f), new Keyframe(24f, 24f) };
        curve.keys = keyframeArray;
        curve.preWrapMode = WrapMode.Clamp;
        curve.postWrapMode = WrapMode.Clamp;
        // Sets each key's tangents to the slopes of the segments beside it, giving straight
        // segments between keys.
        AnimationCurveUtility.CalculateLinearTangents(keyframeArray);
        for (int i = 1; i < keyframeArray.Length - 1; i++)
        {
            curve.SmoothTangents(i, 0f);
        }
        curve.keys = keyframeArray;
        // Loop wrap makes hours outside 0 to 24 repeat the daily mapping.
        curve.preWrapMode = WrapMode.Loop;
        curve.postWrapMode = WrapMode.Loop;
    }

    private void OnGameStateChange(EGameState oldState, EGameState newState)
    {
        if (newState == EGameState.Hosting)
        {
            // The new host's invalidation broadcasts its parameters; a ready client instead asks
            // the server for them.
            this.InvalidateTimeParamters();
        }
        else if (newState == EGameState.ClientReady)
        {
            this.RPC("RPCClientRequestSync", global::uLink.RPCMode.Server);
        }
    }

    public void InvalidateTimeParamters()
    {
        this.OnTimeParametersUpdated.Invoke();
        if (global::uLink.Network.isServer)
        {
            // Removing the old buffered call first means late joiners receive only the newest
            // parameters.
            this.RemoveRPCsByName("RPCUpdateClientClock");
            this.RPC("RPCUpdateClientClock", global::uLink.RPCMode.OthersBuffered, this._serverStartRealTime, this.InitialTimeOffset, this._dayLength, this._nightLength);
        }
    }

    public void SeedTime(double time)
    {
        // The passed time is not read; only the real-time baseline restarts at the current server
        // time.
        this._serverStartRealTime = global::uLink.NetworkTime.serverTime;
        this.UpdateClientTime = true;
    }

    private void LateUpdate()
    {
        // Clears the per-frame cache after all Update calls, so the next frame recomputes the
        // time.
        this._hasCache = false;
    }

    public GameTime GetGameTimeFromOffset()
    {
        double elapsedTime = global::uLink.NetworkTime.serverTime - this._serverStartRealTime;
        // For example, 660 real seconds × 65.45 ≈ 43200, half of an 86400 cycle.
        elapsedTime = elapsedTime * this.TimeScale;
        return this.ServerStartGameTime + new GameTime(elapsedTime);
    }

    [global::uLink.RPC]
    private void RPCUpdateClientClock(double serverStart, float initialTimeOffset, float dayLength, float nightLength, global::uLink.NetworkMessageInfo info)
    {
        // The server keeps its own parameters and ignores this call.
        if (global::uLink.Network.isServer)
        {
            return;
        }
        this._serverStartRealTime = serverStart;
        // Going through the property resets ServerStartGameTime when the offset changed; the later
        // invalidation rebuilds the curve, and on a client it sends nothing.
        this.InitialTimeOffset = initialTimeOffset;
        this._dayLength = dayLength;
        this._nightLength = nightLength;
        this.InvalidateTimeParamters();
    }

    [global::uLink.RPC]
    private void RPCClientRequestSync(global::uLink.NetworkMessageInfo info)
    {
        if (global::uLink.Network.isServer)
        {
            // Replies only to the requesting client, unbuffered.
            this.RPC("RPCUpdateClientClock",info.sender,this._serverStartRealTime, this.InitialTimeOffset, this._dayLength, this._nightLength);
        }
    }
}
