/*
 * MonoBehaviour with empty Start and Update hooks; it does no work.
 */
using UnityEngine;

public class WaterMeshManager : MonoBehaviour
{
    public WaterMeshManager()
    {
    }

    private void Start()
    {
    }

    private void Update()
    {
    }
}
