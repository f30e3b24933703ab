/*
 * Extends validity display by switching renderer groups, so that after each SetValid only one of
 * the two groups is enabled.
 */
using UnityEngine;

public class ConstructionPrefabVisualiserDrill : ConstructionPrefabVisualiser
{

    public Renderer[] ValidRenderers;
    public Renderer[] InvalidRenderers;

    public override void SetValid(bool valid)
    {
        base.SetValid(valid);

        // LastValid has just been set by the base call, so both loops see the new value.
        for (int i = 0; i < InvalidRenderers.Length; i++)
        {
            InvalidRenderers[i].enabled = !LastValid;
        }

        for (int i = 0; i < ValidRenderers.Length; i++)
        {
            ValidRenderers[i].enabled = LastValid;
        }
    }

}
