/*
 * Shared data for pooled alert panels: the key used to merge repeats, the time to hide, and the
 * shown count.
 */
using UnityEngine;
using UnityEngine.UI;

public class BaseAlert : MonoBehaviour
{
    public string AlertHash;
    public float ExpireTime;
    public int ItemCount;
}
