/*
 * Registers the Tokar table, where both attack-character and eat intentions resolve to the pack
 * attack action and plain attack resolves to the ranged attack.
 */
using System;

public class AIActionMappingTokar : AIActionMappingBase<AIActionMappingTokar>
{
	protected override void BuildMappings()
	{
		_mappings = new System.Collections.Generic.Dictionary<Type, Type>();

		// Root intention, can be the root of the whole tree
		AddRootMapping<IIntentionExplore, AIActionExploreGround>();
		AddMapping<IIntentionWander, AIActionWanderGround>();
		AddMapping<IIntentionMove, AIActionMoveGround>();
		AddMapping<IIntentionNavigateToMoving, AIActionNavigateToMoving>();

		AddRootMapping<IIntentionDealWithThreats, AIActionDealWithThreats>();
		AddMapping<IIntentionFlee, AIActionFlee>();
		// Because IIntentionAttack maps to the ranged action, the pack action's attack step fires
		// projectiles for this creature.
		AddMapping<IIntentionAttackCharacter, AIActionAttackCharacterPack>();
		AddMapping<IIntentionAttack, AIActionAttackCharacterRanged>();

		AddRootMapping<IIntentionMaintainNutrition, AIActionMaintainNutrition>();
		AddMapping<IIntentionEat, AIActionAttackCharacterPack>();

		AddRootMapping<IIntentionRest, AIActionRestGround>();

	}
}
