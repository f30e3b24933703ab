/*
 * Chooses a relationship for a tracked object. Players get a creature relationship tagged
 * PlayerRelationship, other creatures one tagged CreatureRelationship, and anything else a neutral
 * object relationship. Each is seeded by SentimentBuilder.
 */
using UnityEngine;

public class RelationshipBuilderCreature : RelationshipBuilderBase
{
	public ERelationshipTag PlayerRelationship = ERelationshipTag.Enemy;
	public ERelationshipTag CreatureRelationship = ERelationshipTag.Friend;

	public override AIIRelationship GenerateRelationship(ITrackedObject uid)
	{
		var tags = uid.GetTags();
		var go = uid.GetGameObject();
		// A PlayerStatManager component also marks a player, so untagged players still count. The
		// player test runs before the creature test.
		if ((tags != null && tags.Contains(ETrackedObject.Player)) || (go != null && go.GetComponent<PlayerStatManager>() != null))
		{
			return new AIRelationshipSingularCreature(uid, PlayerRelationship, SentimentBuilder());
		}

		if (tags != null && tags.Contains(ETrackedObject.Creature))
		{
			return new AIRelationshipSingularCreature(uid, CreatureRelationship, SentimentBuilder());
		}

		return new AiRelationshipSingularObject(uid, ERelationshipTag.Neutral, SentimentBuilder());
	}
}
