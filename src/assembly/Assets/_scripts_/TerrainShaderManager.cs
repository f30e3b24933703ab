/*
 * Runs in edit mode and at play time. Outside headless builds, each frame it publishes the
 * terrain's tree billboard distance as a global shader float, using 100 on the frame the terrain
 * is first looked up.
 */
using UnityEngine;

[ExecuteInEditMode]
public class TerrainShaderManager : Singleton<TerrainShaderManager>
{
	public int SerializeMe = 1;

	private Terrain _terrain;

	private void Update()
	{
		if (Singleton<GameManager>.HasInstance() && Singleton<GameManager>.Instance.HeadlessBuild)
		{
			return;
		}

		if (!_terrain)
		{
			_terrain = GetComponent<Terrain>();
			Shader.SetGlobalFloat("_JalvavoTerrainBillboardDistance", 100);
		}
		else
		{
			Shader.SetGlobalFloat("_JalvavoTerrainBillboardDistance", _terrain.treeBillboardDistance);
		}
	}
}
