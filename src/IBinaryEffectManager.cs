/*
 * Exposes current binary effect types as a HashSet, with invalidation callback and reset.
 */
using System;
using System.Collections.Generic;

public interface IBinaryEffectManager
{
	Action Invalidated { get; set; }
	HashSet<EEntityBinaryEffectType> GetCurrentBinaryEffects();
	void Reset();

	bool IsDestroying { get; }
}
