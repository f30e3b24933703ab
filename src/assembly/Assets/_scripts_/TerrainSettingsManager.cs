/*
 * Applies graphics options to the Terrain on the same object. Awake loads four tree shaders from
 * the game's shader bundle and, outside headless builds, subscribes to option changes. Start fires
 * that options event with the current settings so they take effect at once. Each change then sets
 * heightmap error, billboard distance and detail density, and swaps the shaders on tree prototype
 * materials. The class also offers sphere-based collider lookup and a below-terrain test.
 */
using UnityEngine;

public class TerrainSettingsManager : SlowUpdaterRefTracked<TerrainSettingsManager> 
{
	private const string MediumLeavesShader = "assets/shaders/resources/customleaveslow.shader";
    private const string MediumBarkShader = "assets/shaders/resources/custombark.shader";
    private const string GoodBarkShader = "assets/shaders/resources/custombark.shader";
    private const string GoodLeavesShader = "assets/shaders/resources/customleaveshigh.shader";

	private Terrain _terrain;
	private TerrainCollider _terrainCollider;
	private Shader _mediumLeavesShader;
	private Shader _mediumBarkShader;
	private Shader _goodBarkShader;
	private Shader _goodLeavesShader;
	public Terrain Terrain
	{
		get { return _terrain; }
	}

	void Awake()
	{
        _terrain = GetComponent<Terrain>();
		_terrainCollider = GetComponent<TerrainCollider>();

		// Headless builds never subscribe, so options never reach this terrain there.
		if (!Singleton<GameManager>.Instance.HeadlessBuild)
		{
			Singleton<OptionsManager>.Instance.OnInvalidated.AddListener(OnOptionsInvalidated);
		}

        // A shader that fails to load is only logged; the null can still be assigned to tree
        // materials later.
        _mediumBarkShader = Singleton<GameManager>.Instance.ShaderBundle.LoadAsset<Shader>(MediumBarkShader);
        _mediumLeavesShader = Singleton<GameManager>.Instance.ShaderBundle.LoadAsset<Shader>(MediumLeavesShader);
        _goodBarkShader = Singleton<GameManager>.Instance.ShaderBundle.LoadAsset<Shader>(GoodBarkShader);
        _goodLeavesShader = Singleton<GameManager>.Instance.ShaderBundle.LoadAsset<Shader>(GoodLeavesShader);

        if (_mediumBarkShader == null)
        {
            Debug.LogError("_mediumBarkShader was null!");
        }
        if (_mediumLeavesShader == null)
        {
            Debug.LogError("_mediumLeavesShader was null!");
        }
        if (_goodBarkShader == null)
        {
            Debug.LogError("_goodBarkShader was null!");
        }
        if (_goodLeavesShader == null)
        {
            Debug.LogError("_goodLeavesShader was null!");
        }

        _terrain.treeCrossFadeLength = 15;
	}
	
	public override void Start () 
	{
		base.Start();

        if (!Singleton<GameManager>.Instance.HeadlessBuild)
		{
			// Invoking the shared event notifies every listener, not only this one, with the
			// current options.
			Singleton<OptionsManager>.Instance.OnInvalidated.Invoke(Singleton<OptionsManager>.Instance.CurrentOptions);
		}
	}

	private void OnOptionsInvalidated(OptionsConfiguration newOptions)
	{
		// Quality 0, 1 and 2 map to pixel error 20, 10 and 5, where a lower error means a more
		// accurate heightmap; any other value leaves the error unchanged.
		switch (newOptions.Graphics.TerrainQuality)
		{
		case 0:
			_terrain.heightmapPixelError = 20;
			break;
		case 1:
			_terrain.heightmapPixelError = 10;
			break;
		case 2:
			_terrain.heightmapPixelError = 5;
			break;
		}

        _terrain.treeBillboardDistance = newOptions.Graphics.TreeBillboardDistance;
        
        // Density is kept between 0.02 and 1, so even the lowest setting draws some detail.
        _terrain.detailObjectDensity = Mathf.Clamp(newOptions.Graphics.TerrainDetailDensity, 0.02f, 1f);

        // Skipped in the editor, where changing a shared material's shader would change the
        // material asset itself.
        if (!Application.isEditor)
        {
            for (int i = 0; i < _terrain.terrainData.treePrototypes.Length; i++)
            {
                TreePrototype proto = _terrain.terrainData.treePrototypes[i];
                var renderer = proto.prefab.GetComponent<MeshRenderer>();
                // A one-material tree gets a leaves shader only; a two-material tree gets bark in
                // slot 0 and leaves in slot 1. Any TreeShaderQuality other than 0 or 1 leaves the
                // shaders as they are. Other counts are skipped.
                if (renderer.sharedMaterials.Length == 1)
                {
                    if (newOptions.Graphics.TreeShaderQuality == 0)
                    {
                        renderer.sharedMaterials[0].shader = _goodLeavesShader;
                    }
                    else if (newOptions.Graphics.TreeShaderQuality == 1)
                    {
                        renderer.sharedMaterials[0].shader = _mediumLeavesShader;
                    }
                }
                else if (renderer.sharedMaterials.Length == 2)
                {
                    if (newOptions.Graphics.TreeShaderQuality == 0)
                    {
                        renderer.sharedMaterials[0].shader = _goodBarkShader;
                        renderer.sharedMaterials[1].shader = _goodLeavesShader;
                    }
                    else if (newOptions.Graphics.TreeShaderQuality == 1)
                    {
                        renderer.sharedMaterials[0].shader = _mediumBarkShader;
                        renderer.sharedMaterials[1].shader = _mediumLeavesShader;
                    }
                }
            }
        }

        // Refreshing the prototypes and flushing make the terrain use the changed settings.
        _terrain.terrainData.RefreshPrototypes();
        _terrain.Flush();
	}

	public override void OnDestroy()
	{
		base.OnDestroy();

		// Unsubscribes only while the options manager still exists.
		if(Singleton<OptionsManager>.HasInstance() && !Singleton<GameManager>.Instance.HeadlessBuild)
		{
			Singleton<OptionsManager>.Instance.OnInvalidated.RemoveListener(OnOptionsInvalidated);
		}
	}

	/// <summary>
	/// Uses the sphere around the box, with radius equal to the extents' length, so it can return
	/// colliders outside the box itself; extents (1,1,1) give radius ≈ 1.73.
	/// </summary>
	public static Collider[] GetCollidersAt(Bounds b, LayerMask m)
	{
		return Physics.OverlapSphere(b.center, b.extents.magnitude, m);
	}

	public bool IsBelowGround(Vector3 position)
	{
		Bounds b = _terrainCollider.bounds;
		// Stretching the bounds vertically makes the containment test depend only on x and z.
		b.Expand(Vector3.up * float.MaxValue);
		if (!b.Contains(position))
		{
			return false;
		}
		float terrainHeight = _terrain.SampleHeight(position);
		return position.y < terrainHeight;
	}

	public EMaterialType GetMaterialTypeAt(Vector2 worldSpacePoint)
	{
        // Every point reports Dirt, whatever its position.
        return EMaterialType.Dirt;
	}
}
