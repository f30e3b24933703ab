/*
 * Holds up to four biome ids with matching byte weights for one grid cell; IsEmpty is true when
 * every biome id is zero.
 */
using UnityEngine;

public class BiomeCellData
{ 
    public const int Length = 4;
    public byte[] Biome;
    public byte[] Weights;

    public BiomeCellData()
    {
        Biome = new byte[Length];
        Weights = new byte[Length];
    }

    public bool IsEmpty
    {
        get
        {
            for (int j = 0; j < Biome.Length; j++)
            {
                if (Biome[j] != 0)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
