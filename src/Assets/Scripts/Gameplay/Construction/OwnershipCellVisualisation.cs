/*
 * Shows a marker over an ownership cell: SetCell moves it to the cell's minimum corner at its
 * current height and activates it, then Update eases it vertically toward the given height.
 */
using UnityEngine;

public class OwnershipCellVisualisation : MonoBehaviour
{
    public GameObject RegionMarkerPrefab;

    private float yTarget;

    private Vector3 currentPosition;

    public void Awake()
    {

    }

    // Update is called once per frame
    public void Update()
    {
        if (!Mathf.Approximately(yTarget, currentPosition.y))
        {
            // At 100 fps this covers 5% of the remaining gap per frame, so the rise slows near the
            // target.
            currentPosition.y = Mathf.Lerp(currentPosition.y, yTarget, 5f *Time.deltaTime);
            transform.position = currentPosition;
        }
    }

    public void SetCell(int cell, float height)
    {
        Vector2 cellMin = ConstructionUtilities.GetOwnershipCellMin(cell);
        currentPosition = cellMin.x0z(currentPosition.y);
        transform.position = currentPosition;
        yTarget = height;
        gameObject.SetActive(true);
    }

    public void Disable()
    {
        gameObject.SetActive(false);
    }
}
