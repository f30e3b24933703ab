/*
 * Empty MonoBehaviour component with no behaviour of its own.
 */
using UnityEngine;

public class Splash : MonoBehaviour
{
    public Splash()
    {
    }
}
