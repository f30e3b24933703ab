/*
 * Maps each grid position to the list of collider chunks at it.
 */
using System.Collections.Generic;

public class GridColliderChunkMap : Dictionary<GridPos3, List<OriginalColliderChunk>>
{
}
