/*
 * Holds singleton state mapping a long cell key to a list of resource ports; ClearData empties it
 * all.
 */
using System.Collections.Generic;

public class MachineNetworkManager : Singleton<MachineNetworkManager>
{
    private readonly Dictionary<long, List<ResourcePortData>> _portsByCell = new Dictionary<long, List<ResourcePortData>>();

    public void ClearData()
    {
        _portsByCell.Clear();
    }
}
