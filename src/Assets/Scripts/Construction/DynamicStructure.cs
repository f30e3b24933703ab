/// <summary>
/// Registers a networked structure with the server structure manager for its position when it is
/// net-instantiated, and deregisters it on net destroy.
/// </summary>
public class DynamicStructure : HurtMonoBehavior
{
    public PlayerIdentity OwnerIdentity;

    public BuildLimitCost BuildLimitCostConfiguration;

    private StructureManagerServer _structureManager;

    public void OnNetInstantiate()
    {
        // Clients never store a manager, so their OnNetDestroy does nothing.
        if (!uLink.Network.isServer)
        {
            return;
        }
        _structureManager = Singleton<ConstructionManager>.Instance.GetOrCreateStructureCellManager(transform.position) as StructureManagerServer;
        if (_structureManager != null)
        {
            _structureManager.RegisterDynamicObject(this);
        }
    }

    public void OnNetDestroy()
    {
        if (_structureManager != null)
        {
            _structureManager.DeRegisterDynamicObject(this);
            _structureManager = null;
        }
    }
}
