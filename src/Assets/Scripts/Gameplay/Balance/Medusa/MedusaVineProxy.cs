/*
 * Keeps this object's collider switched off each time it is enabled, and switches it back on only
 * when OnRipe is called.
 */
using UnityEngine;

public class MedusaVineProxy : MonoBehaviour
{
    #region Private Members
    private Collider _collider;
    #endregion

    #region MonoBehaviour Methods
    private void Awake()
    {
        _collider = GetComponent<Collider>();
    }

    private void OnEnable()
    {
        _collider.enabled = false;
    }
    #endregion

    #region Public Methods
    public void OnRipe()
    {
        _collider.enabled = true;
    }
    #endregion
    
}
