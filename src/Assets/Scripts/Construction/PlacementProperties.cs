using System;

[Serializable]
public class PlacementProperties
{
    public string AttachmentPrefab;

    /// <summary>
    /// True deploys a network-instantiated dynamic object; false adds a passive attachment to the
    /// structure cell.
    /// </summary>
    public bool Active;

    /// <summary>
    /// Prefab does not snap.
    /// </summary>
    public bool UseSpring;

    public float HoldDistance;

    public bool IsSeedItem;

    public bool NeedsAttachmentScan;

    

    /// <summary>
    /// Per item cost checking
    /// </summary>
    public bool UseResourceCost;

    /// <summary>
    /// Read only when UseResourceCost is set and creative mode is off. The code is cast to int for
    /// the inventory lookup.
    /// </summary>
    public EItemCode ResourceCostItem;

    public int ResourceCostCount;


    /// <summary>
    /// Requires build authority at the placement location, i.e. authorisation on the claim covering it.
    /// </summary>
    public bool RequiresAuthority;

    /// <summary>
    /// Allows the placement of this prefab on unclaimed land when build authority is required.
    /// </summary>
    public bool AllowOnUnclaimedLand;

    /// <summary>
    /// Ensure the placement of this prefab visualises the ownership cell
    /// </summary>
    public bool VisualizeOwnershipCell;

    /// <summary>
    /// Ignores complexity limits.
    /// For things like ownership stake.
    /// </summary>
    public bool IgnoreComplexityLimit;
}
