/*
 * Lookup helpers on GameObject, Component and Transform. They find components by interface type on
 * one object, its children or its ancestors, fetch a uLink NetworkView, detect destroyed Unity
 * objects, copy Animator parameters and check vectors for NaN. The interface lookups fetch all
 * components and test each one with is T, sharing FilterByInterface wherever a typed list is
 * wanted.
 */
using System.Collections.Generic;
using UnityEngine;

public static class GameObjectExtensions
{
    /// <summary>
    /// Returns the first component, in GetComponents order, that is a T, or default(T) when there
    /// is none. T is unconstrained so it can be an interface, and casting a Component to such a T
    /// has to pass through object.
    /// </summary>
    public static T GetComponentByInterface<T>(this GameObject gameObject)
    {
        Component[] components = gameObject.GetComponents<Component>();
        for (int i = 0; i < components.Length; i++)
        {
            if (components[i] is T)
            {
                return (T)(object)components[i];
            }
        }
        return default(T);
    }

    public static T GetComponentByInterface<T>(this Component component)
    {
        return component.gameObject.GetComponentByInterface<T>();
    }

    public static T[] GetComponentsByInterface<T>(this GameObject gameObject)
    {
        // Returns every matching component as T, in component order, or an empty array when none
        // match.
        return FilterByInterface<T>(gameObject.GetComponents<Component>()).ToArray();
    }

    /// <summary>
    /// Uses the same filter as the GameObject overload, but returns the matches typed as Component
    /// rather than T.
    /// </summary>
    public static Component[] GetComponentsByInterface<T>(this Component component)
    {
        List<Component> found = new List<Component>();
        Component[] components = component.gameObject.GetComponents<Component>();
        for (int i = 0; i < components.Length; i++)
        {
            if (components[i] is T)
            {
                found.Add(components[i]);
            }
        }
        return found.ToArray();
    }

    /// <summary>
    /// Searches this object and its descendants in GetComponentsInChildren order, which skips
    /// inactive objects. It returns the first match or default(T).
    /// </summary>
    public static T GetComponentByInterfaceInChildren<T>(this GameObject gameObject)
    {
        List<T> found = FilterByInterface<T>(gameObject.GetComponentsInChildren<Component>());
        return found.Count > 0 ? found[0] : default(T);
    }

    public static T[] GetComponentsByInterfaceInChildren<T>(this GameObject gameObject)
    {
        return FilterByInterface<T>(gameObject.GetComponentsInChildren<Component>()).ToArray();
    }

    /// <summary>
    /// Checks this transform first, then each parent up to the root, so the nearest match wins.
    /// </summary>
    public static T GetComponentByInterfaceInAncestors<T>(this Transform transform)
    {
        for (Transform current = transform; current != null; current = current.parent)
        {
            T found = current.gameObject.GetComponentByInterface<T>();
            if (found != null)
            {
                return found;
            }
        }
        return default(T);
    }

    /// <summary>
    /// Does the same walk for Component types using GetComponent, and returns null when no ancestor
    /// has a T.
    /// </summary>
    public static T GetComponentInAncestors<T>(this Transform transform) where T : Component
    {
        for (Transform current = transform; current != null; current = current.parent)
        {
            T found = current.GetComponent<T>();
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    /// <summary>
    /// includeInactive is true, so disabled children are searched as well. It returns the first hit
    /// or null.
    /// </summary>
    public static T GetComponentInChildrenDisabled<T>(this Transform transform) where T : Component
    {
        T[] found = transform.GetComponentsInChildren<T>(true);
        return found.Length > 0 ? found[0] : null;
    }

    /// <summary>
    /// Resolves the component through RefTrackedBehavior.GetByTransform instead of GetComponent.
    /// </summary>
    public static T RefTransformComponent<T>(this Transform transform) where T : RefTrackedBehavior<T>
    {
        return RefTrackedBehavior<T>.GetByTransform(transform);
    }

    public static uLink.NetworkView uLinkNetworkView(this GameObject gameObject)
    {
        return gameObject.GetComponent<uLink.NetworkView>();
    }

    public static uLink.NetworkView uLinkNetworkView(this Component component)
    {
        return component.GetComponent<uLink.NetworkView>();
    }

    /// <summary>
    /// The prefab string is simply the view's object name.
    /// </summary>
    public static string ToPrefabString(this uLink.NetworkView view)
    {
        return view.name;
    }

    /// <summary>
    /// True for a null reference, and for a Unity Object that has been destroyed: Unity's
    /// overloaded == reports a destroyed object as null although the reference is not. Any other
    /// object gives false.
    /// </summary>
    public static bool IsNullOrDestroyed(this object value)
    {
        if (ReferenceEquals(value, null))
        {
            return true;
        }
        Object unityObject = value as Object;
        return !ReferenceEquals(unityObject, null) && unityObject == null;
    }

    /// <summary>
    /// Copies float, int and bool parameter values from source to target, matching by name only.
    /// Trigger parameters are not copied.
    /// </summary>
    public static void CopyParameters(this Animator target, Animator source)
    {
        AnimatorControllerParameter[] parameters = source.parameters;
        for (int i = 0; i < parameters.Length; i++)
        {
            AnimatorControllerParameter parameter = parameters[i];
            switch (parameter.type)
            {
                case AnimatorControllerParameterType.Float:
                    target.SetFloat(parameter.name, source.GetFloat(parameter.name));
                    break;
                case AnimatorControllerParameterType.Int:
                    target.SetInteger(parameter.name, source.GetInteger(parameter.name));
                    break;
                case AnimatorControllerParameterType.Bool:
                    target.SetBool(parameter.name, source.GetBool(parameter.name));
                    break;
            }
        }
    }

    public static bool IsNan(this Vector3 vector)
    {
        return float.IsNaN(vector.x) || float.IsNaN(vector.y) || float.IsNaN(vector.z);
    }

    /// <summary>
    /// Collects the components that are a T, in array order.
    /// </summary>
    private static List<T> FilterByInterface<T>(Component[] components)
    {
        List<T> found = new List<T>();
        for (int i = 0; i < components.Length; i++)
        {
            if (components[i] is T)
            {
                found.Add((T)(object)components[i]);
            }
        }
        return found;
    }
}
