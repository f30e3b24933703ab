/*
 * Hurt behaviour that also takes ambient effect levels; SetLevel keeps no state and has no effect.
 */
using UnityEngine;

public class StarvationAmbientEffect : HurtMonoBehavior, IAmbientEffect
{
    public void SetLevel(float level)
    {
    }
}
