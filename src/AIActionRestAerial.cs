/// <summary>
/// Root that gets tired over time, then drops to the ground and stays there for a while.
/// </summary>
public class AIActionRestAerial : AIActionRestBase
{
    private AIControlAdapterAerialMovement _adapter;
    private CharacterMotorAerialSimple _motor;

    /// <summary>
    /// A flyer gets tired after 240 s.
    /// </summary>
    public AIActionRestAerial() : base(240f)
    {
    }

    public override void Initialize(AIEntity entity)
    {
        base.Initialize(entity);
        _adapter = _entity.GetComponent<AIControlAdapterAerialMovement>();
        _motor = _entity.GetComponent<CharacterMotorAerialSimple>();
    }

    public override EThinkSpeed Think(float deltaTime)
    {
        if (!_resting || !_adapter)
        {
            return EThinkSpeed.Normal;
        }

        // The rest timer only runs once landed. Without a motor, resting starts in the air at
        // once.
        if (_motor && !_motor.IsCurrentlyGrounded)
        {
            _adapter.ResetControls();
            _adapter.Drop();
            return EThinkSpeed.Frame;
        }

        _adapter.Stop();
        return Rest(deltaTime);
    }
}
