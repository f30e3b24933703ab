/*
 * Base rest intention. Its priority rises to 1.5 once timeToTired seconds have passed since the
 * last rest, and GainFocus starts a rest. Subclasses call Rest from Think, so a rest ends after 30
 * seconds of summed time. A rest ending by time and a rest ending through LoseFocus both pass
 * through StopResting, which restarts the tiredness clock.
 */
using UnityEngine;

/// <summary>
/// Root that gets tired over time, then rests for a while; the subclasses say how the creature rests.
/// </summary>
public abstract class AIActionRestBase : AIBaseAction, IAIIntention, IIntentionRest
{
    private const float RestDuration = 30f;

    private readonly float _timeToTired;
    private float _lastRest;
    private float _restTimer;
    protected bool _resting;

    protected AIActionRestBase(float timeToTired)
    {
        _timeToTired = timeToTired;
    }

    public override void Initialize(AIEntity entity)
    {
        base.Initialize(entity);
        // The clock starts up to timeToTired in the future, so the first rest comes between T and
        // 2T after Initialize. With T = 180, that is between 180 and 360 seconds.
        _lastRest = Time.time + Random.Range(0f, _timeToTired);
        _resting = false;
    }

    public float GetPriority()
    {
        // Stays at 1.5 for the whole rest, not only at the moment tiredness is reached.
        return _resting || Time.time - _lastRest > _timeToTired ? 1.5f : 0f;
    }

    public virtual void GainFocus()
    {
        _status = EAIActionStatus.Running;
        _restTimer = 0f;
        _resting = true;
    }

    public void LoseFocus()
    {
        StopResting();
    }

    protected EThinkSpeed Rest(float deltaTime)
    {
        _restTimer += deltaTime;
        if (_restTimer >= RestDuration)
        {
            StopResting();
        }
        return EThinkSpeed.Normal;
    }

    public override void OnDestroy()
    {
        _resting = false;
        base.OnDestroy();
    }

    protected override string GetDebugMessage()
    {
        return string.Format("Resting:{0} {1}", _resting, _restTimer.ToString("F"));
    }

    protected virtual void StopResting()
    {
        if (!_resting)
        {
            return;
        }
        _resting = false;
        // The next rest comes timeToTired seconds after this one ends, with no random offset.
        _lastRest = Time.time;
    }
}
