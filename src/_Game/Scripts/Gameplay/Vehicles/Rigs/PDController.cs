/// <summary>
/// Proportional-derivative controller: Update returns error × Strength plus the error's rate of
/// change × Damping; the first call, or a dt of 0, adds no derivative term.
/// </summary>
public class PDController
{
    public float Strength;
    public float Damping;

    private float _lastError;
    private bool _hasLast;

    public PDController(float strength, float damping)
    {
        Strength = strength;
        Damping = damping;
    }

    public float Update(float target, float current, float dt)
    {
        float error = target - current;
        float derivative = _hasLast && dt > 0f ? (error - _lastError) / dt : 0f;
        _lastError = error;
        _hasLast = true;
        return error * Strength + derivative * Damping;
    }
}
