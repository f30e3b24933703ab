/*
 * Finds the ground height at an xz point by casting down from y 2000 over 4000 units against
 * terrain and constructions. It returns NaN when nothing is hit.
 */
using UnityEngine;

public class HeightTester
{
    private const float CastHeight = 2000f;

    public float GetHeightAt(Vector2 position)
    {
        RaycastHit hit;
        if (Physics.Raycast(new Vector3(position.x, CastHeight, position.y), Vector3.down, out hit, CastHeight * 2f, LayerMaskManager.TerrainAndConstructions))
        {
            return hit.point.y;
        }

        return float.NaN;
    }
}
