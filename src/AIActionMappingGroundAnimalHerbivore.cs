using System;

public class AIActionMappingGroundAnimalHerbivore : AIActionMappingBase<AIActionMappingGroundAnimalHerbivore>
{
	protected override void BuildMappings()
	{
		// Only three root actions are mapped here, with no child intentions.
		_mappings = new System.Collections.Generic.Dictionary<Type, Type>();

		// Root intention, can be the root of the whole tree
		AddRootMapping<IIntentionDealWithThreats, AIActionDealWithThreats>();
		AddRootMapping<IIntentionRest, AIActionRestGround>();
		AddRootMapping<IIntentionGoHome, AIActionGoHome>();

	}
}
