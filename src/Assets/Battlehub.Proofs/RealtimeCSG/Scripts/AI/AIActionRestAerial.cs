using UnityEngine;

/// <summary>
/// Root that gets tired over time, then drops to the ground and stays there for a while.
/// </summary>
public class AIActionRestAerial : AIBaseAction, IAIIntention, IIntentionRest
{
    private const float TimeToTired = 240f;
    private const float RestDuration = 30f;

    private float _lastRest;
    private float _restTimer;
    private bool _resting;
    private AIControlAdapterAerialMovement _adapter;
    private CharacterMotorAerialSimple _motor;

    public AIActionRestAerial()
    {
    }

    public override void Initialize(AIEntity entity)
    {
        base.Initialize(entity);
        _adapter = _entity.GetComponent<AIControlAdapterAerialMovement>();
        _motor = _entity.GetComponent<CharacterMotorAerialSimple>();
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
    }

    public void LoseFocus()
    {
        StopResting();
    }

    public override EThinkSpeed Think(float deltaTime)
    {
        if (!_resting || !_adapter)
        {
            return EThinkSpeed.Normal;
        }

        if (_motor && !_motor.IsCurrentlyGrounded)
        {
            _adapter.ResetControls();
            _adapter.Drop();
            return EThinkSpeed.Frame;
        }

        _adapter.Stop();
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
    }
}
