/*
 * Changes how a sound on this object is heard by the focused player as their distance changes. On
 * clients it adds a lowpass filter and a highpass filter, then maps the player distance through
 * each curve to a cutoff frequency. SlowUpdate returns 2 when there is no player or transform, and
 * 3 otherwise.
 */
using UnityEngine;

public class DistanceGunfireFilter : SlowUpdater
{
    public AnimationCurve LowpassCurve;
    public AnimationCurve HighpassCurve;

    public float LowpassMin;
    public float LowpassMax = 3000;

    public float HighpassMin = 50000;
    public float HighpassMax = 20000;

    private SEF_lowpass _lowpassFilter;
    private AudioHighPassFilter _highpassFilter;
    private Transform _transform;

    public override void Start()
    {
        base.Start();

        if (uLink.Network.isServer)
        {
            Destroy(this);
        }

        _transform = transform;
        _lowpassFilter = gameObject.AddComponent<SEF_lowpass>();
        _highpassFilter = gameObject.AddComponent<AudioHighPassFilter>();

        _lowpassFilter.resonance = 1.414f; //2 ^ (3/6) 
    }

    public override float SlowUpdate(float tickSizes)
    {
        var localPlayer = Singleton<GameManager>.Instance.FocusedPlayer;

        if (localPlayer == null || _transform == null)
        {
            return 2f;
        }

        var distance = Vector3.Distance(localPlayer.transform.position, _transform.position);

        // The curve output is the Lerp fraction, which Mathf.Lerp clamps to 0..1. For example,
        // LowpassMin 0, LowpassMax 3000 and a curve value of 0.5 give 1500 Hz, truncated to an
        // int.
        _lowpassFilter.cutoffFrequency = (int) Mathf.Lerp(LowpassMin, LowpassMax, LowpassCurve.Evaluate(distance));
        // HighpassMin defaults above HighpassMax, so a rising curve value lowers the highpass
        // cutoff; a curve value of 0.5 gives 35000.
        _highpassFilter.cutoffFrequency = Mathf.Lerp(HighpassMin, HighpassMax, HighpassCurve.Evaluate(distance));

        return 3;
    }
}
