/*
 * Ends as Completed when the enemy is gone or the creature is at least _distanceToFlee from the
 * enemy's cached position. Otherwise it keeps one move child toward a point that far from where
 * the enemy will be after its velocity is added once. The child is replaced whenever it stops
 * running. SetData drops any existing child so the escape point is worked out afresh for the new
 * enemy.
 */
using UnityEngine;

/// <summary>
/// Run directly away from an enemy (leading its velocity) until far enough from it.
/// </summary>
public class AIActionFlee : AIBaseAction, IAIIntention, IIntentionFlee
{
    private ITrackedObject _enemy;
    private Vector3 _enemyVelocity;
    private int _distanceToFlee;

    public AIActionFlee()
    {
    }

    public void SetData(ITrackedObject enemy, Vector3 velocity, int distToFlee)
    {
        _enemy = enemy;
        _enemyVelocity = velocity;
        _distanceToFlee = distToFlee;
        DestroyAction(_childAction);
        if (enemy == null || enemy.Equals(null))
        {
            _status = EAIActionStatus.Impossible;
        }
    }

    public override EThinkSpeed Think(float deltaTime)
    {
        if (_status != EAIActionStatus.Running)
        {
            return EThinkSpeed.Normal;
        }

        if (_enemy == null || _enemy.Equals(null) || _enemy.GetGameObject() == null)
        {
            DestroyAction(_childAction);
            _status = EAIActionStatus.Completed;
            return EThinkSpeed.Frame;
        }

        var position = _entity.transform.position;
        var enemyPosition = _enemy.GetCachedPosition();
        // The distance is 3D and uses the enemy's cached position, not a fresh one.
        if (Vector3.Distance(position, enemyPosition) >= _distanceToFlee)
        {
            DestroyAction(_childAction);
            _status = EAIActionStatus.Completed;
            return EThinkSpeed.Frame;
        }

        if (_childAction != null && _childAction.GetStatus() != EAIActionStatus.Running)
        {
            DestroyAction(_childAction);
        }

        if (_childAction == null)
        {
            // Flatten removes the vertical part. Example: at (0,0,0), with an enemy at (5,0,0)
            // moving (5,0,0), away is (-10,0,0), so a flee distance of 50 gives a destination of
            // (-50, h, 0).
            var away = (position - (enemyPosition + _enemyVelocity)).Flatten();
            // Below 0.01 squared (under 0.1 units) there is no usable direction, so a random
            // horizontal one is chosen.
            if (away.sqrMagnitude < 0.01f)
            {
                away = Random.insideUnitCircle.x0z();
            }

            var destination = position + away.normalized * _distanceToFlee;
            var height = _entity.HeightTester.GetHeightAt(destination.xz());
            // A NaN height from the tester keeps the creature's current height.
            destination.y = float.IsNaN(height) ? position.y : height;

            var moveAction = CreateAction<IIntentionMove>();
            // A creature with no move mapping cannot flee at all.
            if (moveAction == null)
            {
                _status = EAIActionStatus.Impossible;
                return EThinkSpeed.Normal;
            }
            // The move is urgent and arrives within 3 units.
            moveAction.SetData(destination, 3, EAIIntentionUrgency.Urgent);
            _childAction = moveAction;
        }

        return _childAction.Think(deltaTime);
    }

    protected override string GetDebugMessage()
    {
        return string.Format("Flee:{0}", _distanceToFlee);
    }
}
