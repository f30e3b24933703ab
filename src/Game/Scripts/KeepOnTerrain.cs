/*
 * Removes itself as soon as Awake runs and does nothing else.
 */
using UnityEngine;

[ExecuteInEditMode]
public class KeepOnTerrain : MonoBehaviour
{
    private void Awake()
    {
        Destroy(this);
    }
}
