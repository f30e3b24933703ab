/*
 * Draws the placement ghost mesh. Awake builds a "Scaler" child with a "Renderer" child below it.
 * SetAttachment stores a MeshTransform and computes the mesh's bounds centre and a slight shrink
 * factor. Update then applies the mesh, the valid or invalid materials, and the transforms every
 * frame. SetValid only records LastValid; materials change on the next Update.
 */
using UnityEngine;

public class ConstructionPrefabVisualiser : HurtMonoBehavior, IConstructionPrefabVisualiser
{
    public Material[] ValidMaterials;
    public Material[] InvalidMaterials;
    public MeshTransform Mesh;
    public int CurrentMode;
    /// <summary>
    /// The fraction the ghost is shrunk by, 1% by default.
    /// </summary>
    public static readonly float DefaultGlobalScaleOffset = 0.01f;
    protected bool LastValid;

    private Vector3 _centerOffset;
    private Vector3 _meshScaleAmount;

    private MeshRenderer _renderer;
    private MeshFilter _meshFilter;
    private Transform _rendererTransform;
    private Transform _scaleTransform;
    /// <summary>
    /// NaN means no override is set. OnEnable clears it on each enable, so an override must be set
    /// again after re-enabling and before SetAttachment.
    /// </summary>
    private float _scaleOffsetOverride = float.NaN;

    private float GetScaleOffset()
    {
        if (!float.IsNaN(_scaleOffsetOverride))
        {
            return _scaleOffsetOverride;
        }
        return DefaultGlobalScaleOffset;
    }

    public void Awake()
    {
        // The Renderer child carries the mesh's own scale and rotation, and the Scaler parent
        // carries the shrink, so the two never mix.
        _scaleTransform = new GameObject("Scaler").transform;
        _scaleTransform.SetParent(transform);

        var renderGm = new GameObject("Renderer");
        _renderer = renderGm.AddComponent<MeshRenderer>();
        _meshFilter = renderGm.AddComponent<MeshFilter>();
        _rendererTransform = renderGm.transform;
        _rendererTransform.SetParent(_scaleTransform);
    }

    public void OnEnable()
    {
        _scaleOffsetOverride = float.NaN;
    }

    public void SetOffsetScaleOverride(float value)
    {
        _scaleOffsetOverride = value;
    }

    /// <summary>
    /// Sets the valid colour
    /// </summary>
    /// <param name="valid"></param>
    public virtual void SetValid(bool valid)
    {
        LastValid = valid;
    }

    #region Mono-Behavior
    void Update()
    {
        // With no mesh set, the renderer is hidden and no transforms are touched.
        if (Mesh.Mesh == null)
        {
            _renderer.enabled = false;
            return;
        }
        _renderer.enabled = true;

 
        if (Mesh.Scale == Vector3.zero)
        {
            Debug.LogWarning("Scale was zero on ConstructionPrefabMesh! You probably didn't mean to do this.", this);
        }

        // The component-wise product of this object's local scale and the shrink factor.
        var setScaleAmount = transform.localScale;
        setScaleAmount.Scale(_meshScaleAmount);

        _renderer.sharedMaterials = LastValid ? ValidMaterials : InvalidMaterials;

        _meshFilter.sharedMesh = Mesh.Mesh;

        // Moving the Renderer by minus the bounds centre puts the centre at the Scaler's origin,
        // so the shrink happens around the mesh centre. The Scaler is then moved back by the
        // centre plus Offset.
        _rendererTransform.localPosition = -_centerOffset;
        _rendererTransform.localScale = Mesh.Scale;
        _rendererTransform.localRotation = Quaternion.Euler(Mesh.Rotation);

        _scaleTransform.localPosition = _centerOffset + Mesh.Offset;
        _scaleTransform.localScale = setScaleAmount;
    }
    
    /// <summary>
    /// Converts a construction item mesh transform into an instance on this.
    /// </summary>
    /// <param name="constructionAttachment"></param>
    public void SetAttachment(MeshTransform constructionAttachment)
    {
        Mesh = constructionAttachment;

        if (Mesh.Mesh == null)
        {
            Debug.LogError("ConstructionMesh was null on ConstructionPrefab " + name, this);
            return;
        }
        Mesh.Mesh.RecalculateBounds();
        _centerOffset = Mesh.Mesh.bounds.center;

        //Get bounds size.
        var boundsSize = Mesh.Mesh.bounds.size;
        boundsSize.Scale(Mesh.Scale);

        var scaleOffset = GetScaleOffset();
        // Each component reduces to 1 - offset. With the default 0.01 this is (0.99, 0.99, 0.99).
        // A bounds axis of zero size gives 0/0, which is NaN.
        _meshScaleAmount = new Vector3((((boundsSize.x) * (1f - scaleOffset)) / boundsSize.x), (((boundsSize.y) * (1f - scaleOffset)) / boundsSize.y), ((boundsSize.z) * (1f - scaleOffset) / boundsSize.z));
    }


    /// <summary>
    /// Resets this prefab to default values, and clears all prefabs.
    /// </summary>
    public void Reset()
    {
        Mesh = new MeshTransform();

        CurrentMode = 0;
    }
    #endregion
}
