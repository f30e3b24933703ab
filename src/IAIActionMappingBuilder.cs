/*
 * Builds a Type-to-Type map for an AI entity and takes the root intention list by ref, so an
 * implementation may replace it.
 */
using System;
using System.Collections.Generic;

public interface IAIActionMappingBuilder
{
	Dictionary<Type, Type> GetMappings(AIEntity entity, ref List<IAIRootIntention> rootIntentions);
}
