/*
 * Serves as a base for particle effects fired once at a position and rotation; Trigger does
 * nothing here, and subclasses override it.
 */
using UnityEngine;

public class OneShotParticleEffect : MonoBehaviour
{
    public virtual void Trigger(Vector3 Position, Quaternion rotation)
    {
        
    }
}
