/*
 * Serializable pair of a structure cost type and its unsigned amount.
 */
using System;

[Serializable]
public struct BuildLimitCost
{
    public EStructureCostType Type;

    public uint Cost;
}
