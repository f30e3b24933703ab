/*
 * Prepares a static construction attachment once. Initialize names its placement prefab after the
 * object and bakes no-build volumes into child mesh colliders. It then gathers child mesh
 * colliders and filters, skipping those on KeepObjectsIntact objects, and sums their triangle
 * counts into a build-limit cost. It records the renderer for each gathered filter so
 * GetMaterialFromFilter can answer later. A repeat Initialize call returns at once, and
 * GetMaterialFromFilter refuses to answer before initialization.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class StaticConstructionAttachment : ConstructionAttachmentBase
{
    [NonSerialized]
    public MeshCollider[] MeshColliders;
    [NonSerialized]
    public MeshFilter[] MeshFilters;
    [NonSerialized]
    public EEntityFluidEffectType MinableEffect;
    /// <summary>
    /// Components sitting directly on these objects are left out of the gathered colliders and
    /// filters, and so out of the cost and the material lookup. Children of these objects are still
    /// gathered.
    /// </summary>
    public GameObject[] KeepObjectsIntact;

    /// <summary>
    /// Built in Initialize from each gathered filter to the MeshRenderer on the same object.
    /// </summary>
    private Dictionary<MeshFilter, MeshRenderer> _meshFilterRenderMapping; 

    [NonSerialized]
    private bool _isInitialized;

    /// <summary>
    /// No-build colliders are scaled to 99% of their volume's full size, so extents of (1, 1, 1)
    /// give a scale of 1.98.
    /// </summary>
    private const float NobuildShrinkScale = 0.99f;

    private StaticConstructionAttachment()
    {
        _isInitialized = false;
    }

    public override void Initialize()
    {
        // The guard means base.Initialize and every later step run only on the first call.
        if (_isInitialized)
        {
            return;
        }
        base.Initialize();
        _isInitialized = true;

        // Unity appends "(Clone)" to instantiated objects. Stripping it gives the prefab's own
        // name.
        ConstructionConfiguration.PlacementProperties.AttachmentPrefab = name.Replace("(Clone)", string.Empty);
        ConstructionConfiguration.PlacementProperties.Active = false;

        // The baked no-build colliders are children created before the gathering below, so they
        // are included in MeshColliders and in the cost.
        BuildNoBuildColliders();

        // ToDictionary throws ArgumentException when KeepObjectsIntact lists the same object
        // twice.
        Dictionary<GameObject, GameObject> intactHashSet = KeepObjectsIntact.ToDictionary(x => x);

        MeshColliders = GetComponentsInChildren<MeshCollider>().ToList().Where(x => !intactHashSet.ContainsKey(x.gameObject)).ToArray();
        MeshFilters = GetComponentsInChildren<MeshFilter>().ToList().Where(x => !intactHashSet.ContainsKey(x.gameObject)).ToArray();

        BuildLimitCostConfiguration.Type = EStructureCostType.Structure;
        BuildLimitCostConfiguration.Cost = 0;

        _meshFilterRenderMapping = new Dictionary<MeshFilter, MeshRenderer>();

        for (var i = 0; i < MeshFilters.Length; i++)
        {
            MeshFilter mf = MeshFilters[i];
            _meshFilterRenderMapping.Add(mf, mf.GetComponent<MeshRenderer>());
            // The triangle index array holds three entries per triangle. A 36-entry array adds 12
            // to the cost.
            BuildLimitCostConfiguration.Cost += (uint) (mf.sharedMesh.triangles.Length/3);
        }

        for (var i = 0; i < MeshColliders.Length; i++)
        {
            MeshCollider collider = MeshColliders[i];
            // A collider without a mesh is logged and adds nothing to the cost.
            if (collider.sharedMesh == null)
            {
                Debug.LogError(string.Format("MeshCollider.sharedMesh {0} was null!", collider.name), collider);
                continue;
            }

            BuildLimitCostConfiguration.Cost += (uint)(collider.sharedMesh.triangles.Length / 3);
        }

        MinableEffect = EEntityFluidEffectType.SleepUNUSED;
    }

    private void BuildNoBuildColliders()
    {
        // Throws when the manager has no NoBuildCube mesh, which stops Initialize partway.
        if (Singleton<ConstructionManager>.Instance.NoBuildCube == null)
        {
            throw new Exception("ConstructionManager has lost it's reference to the NoBuildCube mesh.");
        }

        ConstructionValidationConfiguration constructionValidation = GetValidationConfiguration();
        List<ConstructionVolume> volumes = constructionValidation.BuildVolumeConfiguration.NoBuildVolumes;
        if (volumes == null || volumes.Count == 0)
        {
            return;
        }
        for (var i = 0; i < volumes.Count; i++)
        {
            ConstructionVolume volume = volumes[i];
            // Volumes marked DontBake get no collider.
            if (volume.DontBake)
            {
                continue;
            }

            var nobuildObject = new GameObject(string.Format("NoBuild_{0}_{1}", volume.Layer, i));
            
            nobuildObject.transform.SetParent(transform);

            nobuildObject.layer = volume.Layer;
            
            MeshCollider nobuildCollider = nobuildObject.AddComponent<MeshCollider>();
            nobuildCollider.sharedMesh = Singleton<ConstructionManager>.Instance.NoBuildCube;
            // The collider is placed in this object's local space from the volume's bounds centre,
            // full size and rotation.
            nobuildObject.transform.localScale = volumes[i].Bounds.extents*2*NobuildShrinkScale;
            nobuildObject.transform.localRotation = volumes[i].Rotation;
            nobuildObject.transform.localPosition = volumes[i].Bounds.center;
        }
    }

    public override StructureProperties GetConstructionProperties()
    {
        return ConstructionConfiguration.PhysicalProperties;
    }

    public override uint GetBuildLimitCost()
    {
        return BuildLimitCostConfiguration.Cost;
    }

    public Material GetMaterialFromFilter(MeshFilter meshFilter)
    {
        // Each failure case logs an error and returns null instead of throwing.
        if (!_isInitialized)
        {
            Debug.LogError("Not intialized!");
            return null;
        }

        if (meshFilter == null)
        {
            Debug.LogError("Meshfilter was null?");
            return null;
        }

        MeshRenderer renderer = null;
        if (!_meshFilterRenderMapping.TryGetValue(meshFilter, out renderer))
        {
            Debug.LogError("Attempted to get material for " +  meshFilter.name + " but it wasn't mapped!", meshFilter); 
            return null;
        }

        return renderer.sharedMaterial;
    }

    public EMaterialType GetMaterialType()
    {
        return ConstructionConfiguration.MaterialType;
    }
}
