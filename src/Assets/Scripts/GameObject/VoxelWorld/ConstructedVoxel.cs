/*
 * Holds a root object reference and a Size value that defaults to 1, with no behaviour of its own.
 */
using UnityEngine;

public class ConstructedVoxel : HurtMonoBehavior {
    public GameObject rootObject;
    public float Size = 1f;
}
