/*
 * Tracks whether any camera renders this object, through Unity's became-visible and
 * became-invisible callbacks; it starts out true.
 */
using UnityEngine;

public class SimpleClientLod : MonoBehaviour
{
    public bool Visible = true;

    private void OnBecameVisible()
    {
        Visible = true;
    }

    private void OnBecameInvisible()
    {
        Visible = false;
    }
}
