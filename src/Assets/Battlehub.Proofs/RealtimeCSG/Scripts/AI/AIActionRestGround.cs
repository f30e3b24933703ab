using UnityEngine;

/// <summary>
/// Root that gets tired over time, then stops and lies down for a while.
/// </summary>
public class AIActionRestGround : AIBaseAction, IAIIntention, IIntentionRest
{
    private const float TimeToTired = 180f;
    private const float RestDuration = 30f;

    private float _lastRest;
    private float _restTimer;
    private bool _resting;
    private IAIControlAdapter _adapter;
    private AIControlAdapterGroundMovement _groundAdapter;

    public AIActionRestGround()
    {
    }

    public override void Initialize(AIEntity entity)
    {
        base.Initialize(entity);
        _adapter = _entity.gameObject.GetComponentByInterface<IAIControlAdapter>();
        _groundAdapter = _entity.GetComponent<AIControlAdapterGroundMovement>();
        _lastRest = Time.time + Random.Range(0f, TimeToTired);
        _resting = false;
    }

    public float GetPriority()
    {
        if (_resting)
        {
            return 1.5f;
        }
        return Time.time - _lastRest > TimeToTired ? 1.5f : 0f;
    }

    public void GainFocus()
    {
        _status = EAIActionStatus.Running;
        _restTimer = 0f;
        _resting = true;
        if (_adapter != null)
        {
            _adapter.Stop();
        }
        if (_groundAdapter)
        {
            _groundAdapter.TriggerStateServer(EAIStateMessage.Eating);
        }
    }

    public void LoseFocus()
    {
        StopResting();
    }

    public override EThinkSpeed Think(float deltaTime)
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

    private void StopResting()
    {
        if (!_resting)
        {
            return;
        }
        _resting = false;
        _lastRest = Time.time;
        if (_groundAdapter)
        {
            _groundAdapter.TriggerStateServer(EAIStateMessage.Idle);
        }
    }
}
