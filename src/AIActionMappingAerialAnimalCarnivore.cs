/// <summary>
/// Maps each intention interface to the flying carnivore's concrete action through the base class.
/// Explore, threat-handling, nutrition and rest are registered as roots. The remaining entries
/// resolve child intentions such as wander, navigate and attack to aerial variants.
/// </summary>
public class AIActionMappingAerialAnimalCarnivore : AIActionMappingBase<AIActionMappingAerialAnimalCarnivore>
{
	protected override void BuildMappings()
	{
		_mappings = new System.Collections.Generic.Dictionary<System.Type, System.Type>();
		
		// Root intention, can be the root of the whole tree
		AddRootMapping<IIntentionExplore, AIActionExploreAerial>();
		AddMapping<IIntentionWander, AIActionWanderAerial>();
		AddMapping<IIntentionMove, AIActionMoveAerial>();
		AddMapping<IIntentionNavigate, AIActionNavigateAerial>();
		AddMapping<IIntentionNavigateToMoving, AIActionNavigateToMoving>();
		
		AddRootMapping<IIntentionDealWithThreats, AIActionDealWithThreats>();
		AddMapping<IIntentionFlee, AIActionFlee>();
		AddMapping<IIntentionAttack, AIActionAttackAerial>();
		
		AddRootMapping<IIntentionMaintainNutrition, AIActionMaintainNutrition>();
		
		AddRootMapping<IIntentionRest, AIActionRestAerial>();
		
	}
}
