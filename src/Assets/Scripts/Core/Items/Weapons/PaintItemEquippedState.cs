using UnityEngine;

/// <summary>
/// parent of the painting items
/// </summary>
public class PaintItemEquippedState
{
    /// <summary>
    /// still firing in a previous frame 
    /// </summary>
    public bool LastFire;
    /// <summary>
    /// Camera pivot transform, as carried by the other equipped-state classes.
    /// </summary>
    public Transform CamPivot;
    public IPaintableMeshManager MeshManager { get; set; }
}
