/*
 * Holds a visualisation and gives the removal cell of its quantized position.
 */
using UnityEngine;

public class DynamicStructureProxy : MonoBehaviour
{
    public MeshTransform Visualisation;

    public long GetRemovalCell()
    {
        return ConstructionUtilities.QuantizePosition(transform.position).GetCell();
    }
}
