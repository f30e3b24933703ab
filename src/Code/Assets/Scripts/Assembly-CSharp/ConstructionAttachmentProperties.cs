/*
 * Serializable settings for one construction attachment: prefab name, browser visibility,
 * material, visualisation, placement, physical properties and configuration. Placement and
 * physical properties start as fresh instances.
 */
using System;

[Serializable]
public class ConstructionAttachmentProperties
{
    public string PrefabName;

    public bool ShowInBrowser;

    public EMaterialType MaterialType;

    public MeshTransform PrefabVisualisation;

    public PlacementProperties PlacementProperties = new PlacementProperties();

    public StructureProperties PhysicalProperties = new StructureProperties();

    public ConstructionPrefabConfiguration Configuration;
}
