/*
 * Client-side ghost prefab. It finds a visualiser in its children and keeps the complexity and
 * visibility UI in step with the focused attachment. UpdateGhost runs the mover, then validation,
 * then pushes the result to the visualiser, in that order. HideOwner and ResetProxy are RPC
 * endpoints with empty bodies here.
 */
using uLink;
using UnityEngine;

public class ConstructionPrefabProxy : ConstructionPrefab
{
    protected long LastCell;
    protected sbyte LastRotationKey;
    protected int LastOwnerCell;

    // Requires a single prefab visual handler to be on this.
    private IConstructionPrefabVisualiser _prefabVisualiser;

    public override void Awake()
    {
        base.Awake();

        // Looked up once and may be null. OnNetInstantiate and SetPrefabVisualiserValid check for
        // that; Reset and SetCurrentFocusedType use it directly and need it present.
        _prefabVisualiser = gameObject.GetComponentByInterfaceInChildren<IConstructionPrefabVisualiser>();
    }

    protected override void OnNetInstantiate()
    {
        base.OnNetInstantiate();

        if (_prefabVisualiser != null)
        {
            // The ghost starts out shown as invalid until the first validation.
            _prefabVisualiser.SetValid(false);
        }
    }

    protected override void Reset()
    {
        // The visualiser is cleared before the base reset runs.
        _prefabVisualiser.Reset();

        base.Reset();
    }

    public override void SetCurrentFocusedType(ushort type)
    {
        base.SetCurrentFocusedType(type);

        IConstructionAttachment attachment;
        // Only a type present in CurrentAttachments updates the visualiser and UI; otherwise the
        // previous mesh stays.
        if (CurrentAttachments.TryGetValue(type,out attachment))
        {
            var config = attachment.GetConstructionAttachmentProperties();
            _prefabVisualiser.SetAttachment(config.PrefabVisualisation);

            var costType = attachment.GetBuildLimitConfig().Type;
            ConstructionBrowserComplexityDisplay.Instance.SetCostType(costType);

            ConstructionVisibilityIndicator.Instance.SetEnabled(false);
        }
    }

    /// <summary>
    /// The movers call this every frame (the sign mover twice), so the cost-type display is
    /// refreshed that often.
    /// </summary>
    public override void SetAttachmentIdentifier(ConstructionAttachmentIdentifier identifier)
    {
        base.SetAttachmentIdentifier(identifier);

        IConstructionAttachment attachment;
        if (CurrentAttachments.TryGetValue(CurrentFocusedType,out attachment))
        {
            var costType = attachment.GetBuildLimitConfig().Type;
            ConstructionBrowserComplexityDisplay.Instance.SetCostType(costType);

            ConstructionVisibilityIndicator.Instance.SetEnabled(false);
        }
    }

    protected override bool ValidatePosition()
    {
        ConstructionVisibilityIndicator.Instance.SetEnabled(false);

        return base.ValidatePosition();
    }

    /// <summary>
    /// On the first request for a name, the prefab is loaded from Resources and its
    /// DynamicStructure is cached in the shared cache. If the name is not found, the cast yields
    /// null and GetComponent throws before anything is cached.
    /// </summary>
    protected DynamicStructure GetDynamicStructureManager(string prefabName)
    {
        DynamicStructure component;
        if (ConstructionManager.DynamicStructureManagerCache.TryGetValue(prefabName, out component))
        {
            return component;
        }
        component = ((GameObject)Resources.Load(prefabName)).GetComponent<DynamicStructure>();
        ConstructionManager.DynamicStructureManagerCache.Add(prefabName, component);
        return component;
    }

    void LateDestroy()
    {
        // Destroys this object's network view through HNetworkManager.
        HNetworkManager.Instance.NetDestroy(networkView);
    }

    public void UpdateGhost(Vector3 eyePosition, Vector3 direction)
    {
        // The mover must update the target point first, because ValidatePosition checks that
        // point.
        Mover.UpdateGhostData(eyePosition, direction);
        var valid = ValidatePosition();

        SetPrefabVisualiserValid(valid);
    }

    #region RPC
    /// <summary>
    /// Called by the server with RPCMode.Owner at the end of ConstructionPrefabServer.Deploy.
    /// </summary>
    [uLink.RPC]
    public void HideOwner(Vector3 position)  //Client RPC
    {
    }

    [uLink.RPC]
    public void ResetProxy(string prefabKey)  //Client RPC
    {
    }
    #endregion


    #region Helpers
    protected void SetPrefabVisualiserValid(bool valid)
    {
        // Equals(null) also catches a destroyed Unity object behind the interface reference, which
        // a plain interface null check misses.
        if (_prefabVisualiser != null && !_prefabVisualiser.Equals(null))
        {
            _prefabVisualiser.SetValid(valid);
        }
    }
    #endregion
}
