/*
 * Builds the table from intention interface to action type, once per concrete mapping subclass,
 * and hands each entity fresh root action instances. The generic self-type parameter gives every
 * subclass its own static fields. GetMappings therefore runs the subclass's BuildMappings on first
 * use and reuses that table for all later entities. AddRootMapping also records which action types
 * to instantiate from the shared pool.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Define to/from mappings in here e.g. that IAIntentionMigrate maps to AIActionMigrateToPoint
/// </summary>
public abstract class AIActionMappingBase<T> : HurtMonoBehavior, IAIActionMappingBuilder where T : AIActionMappingBase<T>
{
	private static bool _isBuilt = false;
	protected static Dictionary<Type, Type> _mappings;
	protected static List<Type> _rootIntentions;
	
	public Dictionary<Type, Type> GetMappings(AIEntity entity, ref List<IAIRootIntention> rootIntentionsInstances)
	{
		if (!_isBuilt)
		{
			Debug.Log("Built mappings for entity " + entity);
			_isBuilt = true;
			_rootIntentions = new List<Type>();
			_mappings = new Dictionary<Type, Type>();
			BuildMappings();
		}
		
		if (rootIntentionsInstances == null)
		{
			rootIntentionsInstances = new List<IAIRootIntention>(_rootIntentions.Count);
		}
		else if (rootIntentionsInstances.Count > 0) //Theoretically, this could never be the case
		{
			Debug.LogError("Rementant intentions on AI");
			rootIntentionsInstances.Clear();
		}
		
		// Root instances are pooled objects initialised per entity, unlike the type table shared
		// by all entities.
		for (int i = 0; i < _rootIntentions.Count; i++)
		{
			var instance = (IAIRootIntention)Singleton<ClassInstancePool>.Instance.GetNewInstance(_rootIntentions[i]);
			instance.Initialize(entity);
			rootIntentionsInstances.Add(instance);
		}
		
		return _mappings;
	}


	protected abstract void BuildMappings();

	protected void AddRootMapping<TIntention, TAction>() where TIntention : IAIRootIntention where TAction : TIntention
	{
		AddMapping<TIntention, TAction>();
		_rootIntentions.Add(typeof(TAction));
	}

	protected void AddMapping<TIntention, TAction>() where TIntention : IAIIntention where TAction : TIntention
	{
		if (Debug.isDebugBuild)
		{
			if (!typeof(TIntention).IsInterface)
			{
				Debug.LogError("Intention must be an interface");
			}

			if (!typeof(TIntention).IsAssignableFrom(typeof(TAction)))
			{
				Debug.LogError("Action doesn't implement intention");
			}
		}
		// Assignment through the indexer lets a later mapping for the same intention replace an
		// earlier one.
		_mappings[typeof(TIntention)] = typeof(TAction);
	}
}
