/*
 * Builds a list, once at construction, of the Terrain from each entry TerrainSettingsManager
 * enumerates; later changes to the manager are not reflected in it.
 */
using System.Collections.Generic;
using UnityEngine;

public class TerrainCollection
{
    public List<Terrain> TerrainList;

    public TerrainCollection()
    {
        TerrainList = new List<Terrain>();
        var enumerator = TerrainSettingsManager.GetEnumerator();
        while (enumerator.MoveNext())
        {
            TerrainList.Add(enumerator.Current.Value.Terrain);
        }
    }
}
