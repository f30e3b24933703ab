/*
 * Filters UI raycasts for this object. AlwaysIgnore blocks them. Otherwise hits count while an
 * attached CanvasGroup is not fully transparent, or, with no CanvasGroup, while the object is
 * active in the hierarchy.
 */
using UnityEngine;

public class IgnoreRaycast : MonoBehaviour, ICanvasRaycastFilter
{
    public bool AlwaysIgnore;
    
    private CanvasGroup _canvasGroup;

    // Use this for initialization
    void Start ()
    {
        _canvasGroup = GetComponent<CanvasGroup>();
    }

    public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
    {
        if (AlwaysIgnore)
        {
            return false;
        }
        if (_canvasGroup)
        {
            if (!Mathf.Approximately(_canvasGroup.alpha, 0f))
            {
                return true;
            }
        }
        else if (gameObject.activeInHierarchy)
        {
            return true;
        }

        return false;
    }
}
