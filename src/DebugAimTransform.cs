/*
 * Draws a small magenta sphere at this transform in the Scene view, with one-unit lines along its
 * local forward, right and up axes.
 */
using UnityEngine;

public class DebugAimTransform : MonoBehaviour
{
    public void OnDrawGizmos()
    {
        Gizmos.color = Color.magenta;
        Gizmos.DrawSphere(transform.position, 0.03f);
        Gizmos.DrawLine(transform.position, transform.position + transform.rotation * Vector3.forward * 1.0f);
        Gizmos.DrawLine(transform.position, transform.position + transform.rotation * Vector3.right * 1.0f);
        Gizmos.DrawLine(transform.position, transform.position + transform.rotation * Vector3.up * 1.0f);
    }
}
