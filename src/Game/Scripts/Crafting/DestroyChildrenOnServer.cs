/*
 * On a server outside the editor, strips visuals on load by destroying child objects and any
 * LODGroup, MeshRenderer and MeshFilter; the component then always removes itself.
 */
using UnityEngine;

public class DestroyChildrenOnServer : MonoBehaviour
{
    private void Awake()
    {
        if (uLink.Network.isServer && !Application.isEditor)
        {
            foreach (Transform child in transform)
            {
                Destroy(child.gameObject);
            }
            TryDestroy<LODGroup>();
            TryDestroy<MeshRenderer>();
            TryDestroy<MeshFilter>();
        }
        Destroy(this);
    }

    private void TryDestroy<T>() where T : Object
    {
        var c = GetComponent<T>();
        if (c != null)
        {
            Destroy(c);
        }
    }
}
