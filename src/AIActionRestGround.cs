/// <summary>
/// Root that gets tired over time, then stops and lies down for a while.
/// </summary>
public class AIActionRestGround : AIActionRestBase
{
    private IAIControlAdapter _adapter;
    private AIControlAdapterGroundMovement _groundAdapter;

    /// <summary>
    /// 180 seconds until tired.
    /// </summary>
    public AIActionRestGround() : base(180f)
    {
    }

    public override void Initialize(AIEntity entity)
    {
        base.Initialize(entity);
        // _adapter is any component implementing IAIControlAdapter. _groundAdapter may be absent,
        // so both are checked before use.
        _adapter = _entity.gameObject.GetComponentByInterface<IAIControlAdapter>();
        _groundAdapter = _entity.GetComponent<AIControlAdapterGroundMovement>();
    }

    public override void GainFocus()
    {
        base.GainFocus();
        if (_adapter != null)
        {
            _adapter.Stop();
        }
        if (_groundAdapter)
        {
            // Starting a rest sends the Eating state message, and StopResting sends Idle back.
            _groundAdapter.TriggerStateServer(EAIStateMessage.Eating);
        }
    }

    public override EThinkSpeed Think(float deltaTime)
    {
        return Rest(deltaTime);
    }

    protected override void StopResting()
    {
        // This is checked before base.StopResting clears _resting, so Idle is sent only once and
        // only for a rest in progress.
        if (_resting && _groundAdapter)
        {
            _groundAdapter.TriggerStateServer(EAIStateMessage.Idle);
        }
        base.StopResting();
    }
}
