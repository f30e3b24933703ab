/*
 * Registers the hostile ground creature's table: explore, threat handling and rest as roots, plus
 * ground movement, moving-target navigation, flee and ground attack, with no wander or nutrition
 * entries.
 */
using System;

public class AIActionMappingGroundCreatureHostile : AIActionMappingBase<AIActionMappingGroundCreatureHostile>
{
	protected override void BuildMappings()
	{
		_mappings = new System.Collections.Generic.Dictionary<Type, Type>();
		
		// Root intention, can be the root of the whole tree
		AddRootMapping<IIntentionExplore, AIActionExploreGround>();
		AddMapping<IIntentionMove, AIActionMoveGround>();
		AddMapping<IIntentionNavigateToMoving, AIActionNavigateToMoving>();

		AddRootMapping<IIntentionDealWithThreats, AIActionDealWithThreats>();
		AddMapping<IIntentionFlee, AIActionFlee>();
		AddMapping<IIntentionAttack, AIActionAttackGround>();

		AddRootMapping<IIntentionRest, AIActionRestGround>();
		
	}
}
