/*
 * Without an explicit point, a wander intention is preferred when mapped. Otherwise a move
 * intention is sent to the explicit point or to a random nearby point. With no move mapping it
 * returns null.
 */
using UnityEngine;

/// <summary>
/// Lowest priority root: wander about, or walk to a point given explicitly.
/// </summary>
public class AIActionExploreGround : AIActionExploreBase
{
    private const float ExploreRange = 100f;

    public AIActionExploreGround()
    {
    }

    protected override IAIIntention GetExploreAction()
    {
        if (!_hasExplicitTarget && _entity.GetIntentionMapping(typeof(IIntentionWander)) != null)
        {
            return CreateAction<IIntentionWander>();
        }

        if (_entity.GetIntentionMapping(typeof(IIntentionMove)) == null)
        {
            return null;
        }

        var destination = _explicitTarget;
        if (!_hasExplicitTarget)
        {
            var pos = _entity.transform.position;
            // Each horizontal offset lies in -100..100; from (10, 0, 10) it might pick (-70, y,
            // 105). y is then taken from the height tester at that spot.
            destination = pos + new Vector3(Random.Range(-ExploreRange, ExploreRange), 0, Random.Range(-ExploreRange, ExploreRange));
            destination.y = _entity.HeightTester.GetHeightAt(destination.xz());
        }

        var moveAction = CreateAction<IIntentionMove>();
        // Arrival counts within 2 units.
        moveAction.SetData(destination, 2, EAIIntentionUrgency.Normal);
        return moveAction;
    }
}
