/*
 * Keeps a static map, separate for each T, from a transform to the enabled T on it, for lookup
 * with GetByTransform. Enabling registers the component and replaces any earlier entry for that
 * transform; disabling or destroying unregisters it.
 */
using System.Collections.Generic;
using UnityEngine;

public class RefTrackedBehavior<T> : HurtMonoBehavior where T : RefTrackedBehavior<T>
{
	private static readonly Dictionary<Transform, T> _tracked = new Dictionary<Transform, T>();

	private Transform _trackedTransform;

	public static Dictionary<Transform, T>.Enumerator GetEnumerator()
	{
		return _tracked.GetEnumerator();
	}

	public static T GetByTransform(Transform target)
	{
		if (target == null)
		{
			return null;
		}
		T result;
		_tracked.TryGetValue(target, out result);
		return result;
	}

	public virtual void Awake()
	{
	}

	protected virtual void OnEnable()
	{
		_trackedTransform = transform;
		_tracked[_trackedTransform] = (T)this;
	}

	protected virtual void OnDisable()
	{
		Untrack();
	}

	public virtual void OnNetInstantiate()
	{
		NetworkStart();
	}

	protected virtual void NetworkStart()
	{
	}

	public virtual void OnNetDestroy()
	{
	}

	public virtual void OnDestroy()
	{
		Untrack();
	}

	private void Untrack()
	{
		T current;
		// Removes the entry only if it still names this component, so a newer component on the
		// same transform stays tracked.
		if (!ReferenceEquals(_trackedTransform, null) && _tracked.TryGetValue(_trackedTransform, out current) && current == this)
		{
			_tracked.Remove(_trackedTransform);
		}
		_trackedTransform = null;
	}
}
