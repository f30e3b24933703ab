/*
 * A singleton that parks transforms out of their hierarchy: storing one records its parent and
 * local pose, moves it under this object and deactivates it, and restoring moves it back and
 * reactivates it. SetStored picks between the two, and DestroyIfStored destroys only objects
 * currently parked.
 */
using System.Collections.Generic;
using UnityEngine;

public class DisabledTransformStore : Singleton<DisabledTransformStore>
{
    private Dictionary<Transform, OriginalGameObjectState> _store;
    private Transform _storeParent;

    // Use this for initialization
    public override void Awake()
    {
        base.Awake();
        _storeParent = transform;
        _store = new Dictionary<Transform, OriginalGameObjectState>();
    }

    /// <summary>
    /// Store a transform that's in the hierarchy
    /// </summary>
    /// <param name="trans"></param>
    public void StoreTransform(Transform trans)
    {
        if (trans == null)
        {
            return;
        }

        // A second store of the same transform is ignored, so the first recorded parent is the one
        // restored.
        if (_store.ContainsKey(trans))
        {
            return;
        }
        var state = new OriginalGameObjectState()
        {
            Parent = trans.parent,
            Position = trans.localPosition,
            Rotation = trans.localRotation
        };
        _store.Add(trans, state);
        // Passing false here and in RestoreTransform keeps the local position and rotation values,
        // so the object returns with the same local pose it left with unless it is moved while
        // stored.
        trans.SetParent(_storeParent, false);
        trans.gameObject.SetActive(false);
    }

    public void RestoreTransform(Transform trans)
    {
        if (trans == null)
        {
            return;
        }

        OriginalGameObjectState state;
        if (_store.TryGetValue(trans, out state))
        {
            // A parent destroyed while the child was stored compares equal to null, so the restore
            // puts the object at the scene root.
            if (state.Parent == null)
            {
                Debug.Log("Original parent is now null");
            }
            trans.SetParent(state.Parent, false);
            trans.gameObject.SetActive(true);
            _store.Remove(trans);
        }
    }

    public void SetStored(Transform trans, bool isStored)
    {
        if (isStored)
        {
            StoreTransform(trans);
        }
        else
        {
            RestoreTransform(trans);
        }
    }

    /// <summary>
    /// Destroys the transform if it was stored
    /// </summary>
    /// <param name="trans"></param>
    public void DestroyIfStored(Transform trans)
    {
        if (trans == null || trans.gameObject == null)
        {
            return;
        }

        if (_store.ContainsKey(trans))
        {
            Destroy(trans.gameObject);
        }
    }
}
