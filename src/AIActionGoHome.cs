/*
 * The home point is fixed at the creature's position when Initialize runs. GetPriority, not Think,
 * keeps the leash count: each call adds the real time since the previous call to _timeOutside
 * while farther than _leashDistance from home, and resets it otherwise. It reports 3 once that
 * time exceeds _leashTime or a return is under way, and 0.5 otherwise. While focused, Think either
 * sends occasional lazy wander moves near home or, once the leash has run out, keeps ordering a
 * normal move home until within half the leash distance.
 */
using UnityEngine;

/// <summary>
/// Root that walks the creature back to where it spawned once it has strayed beyond its leash for too long.
/// </summary>
public class AIActionGoHome : AIBaseAction, IAIIntention, IIntentionGoHome
{
    /// <summary>
    /// Default leash values; SetData replaces both.
    /// </summary>
    private float _leashDistance = 50f;
    private float _leashTime = 10f;

    private Vector3 _home;
    private float _timeOutside;
    private float _lastCheck;
    private bool _returning;
    private float _nextWander;
    private IAIControlAdapter _adapter;

    public AIActionGoHome()
    {
    }

    public override void Initialize(AIEntity entity)
    {
        base.Initialize(entity);
        _adapter = _entity.gameObject.GetComponentByInterface<IAIControlAdapter>();
        _home = _entity.transform.position;
        _timeOutside = 0f;
        _lastCheck = Time.time;
        _returning = false;
        _nextWander = 0f;
    }

    public void SetData(float leashDistance, float leashTime)
    {
        _leashDistance = leashDistance;
        _leashTime = leashTime;
    }

    public float GetPriority()
    {
        // Time is measured from Time.time, so the count does not depend on how often priority is
        // polled. The first call measures from Initialize.
        var delta = Time.time - _lastCheck;
        _lastCheck = Time.time;

        if (Vector3.Distance(_entity.transform.position, _home) > _leashDistance)
        {
            _timeOutside += delta;
        }
        else
        {
            _timeOutside = 0f;
        }

        if (_returning || _timeOutside > _leashTime)
        {
            return 3f;
        }
        return 0.5f;
    }

    public void GainFocus()
    {
        _status = EAIActionStatus.Running;
    }

    public void LoseFocus()
    {
        // Dropping the flag leaves the next priority to depend only on _timeOutside.
        _returning = false;
    }

    public override EThinkSpeed Think(float deltaTime)
    {
        if (_adapter == null)
        {
            return EThinkSpeed.Normal;
        }

        var distance = Vector3.Distance(_entity.transform.position, _home);
        // With the default 50-unit leash, a return continues until within 25 units; the flag and
        // the outside time are cleared there.
        if (distance <= _leashDistance * 0.5f)
        {
            _returning = false;
            _timeOutside = 0f;
        }

        // Wandering happens only while inside the leash and not returning, every 10 to 30 seconds.
        // The target is a random point within half the leash radius of home, at home's height.
        if (!_returning && _timeOutside <= 0f && Time.time >= _nextWander)
        {
            _nextWander = Time.time + Random.Range(10f, 30f);
            _adapter.MoveTowards(_home + (Random.insideUnitCircle * _leashDistance * 0.5f).x0z(), EAIIntentionUrgency.Lazy);
            return EThinkSpeed.Normal;
        }

        if (_returning || _timeOutside > _leashTime)
        {
            _returning = true;
            _adapter.MoveTowards(_home, EAIIntentionUrgency.Normal);
        }

        return EThinkSpeed.Normal;
    }

    protected override string GetDebugMessage()
    {
        return string.Format("Home:{0}\nOutside:{1}", _home, _timeOutside.ToString("F"));
    }
}
