/*
 * Registers this level root with RuntimeAssetManager. Any root already registered is destroyed
 * first, so the newest one wins. On destroy, it clears the registration only if it is still the
 * current root. Awake subscribes to game state changes so the A* pathfinding object is switched on
 * when hosting starts. If FreezeTime is set, Awake also fixes the day/night clock at TimeOfDay.
 * When no GameManager exists, Start spawns a fly camera from Resources and skips registration.
 */
using System;
using UnityEngine;

public class LevelRootRegister : MonoBehaviour
{
	private void Awake()
	{
		Singleton<GameManager>.Instance.OnGameStateChange += this.OnGameStateChange;
		if (this.FreezeTime)
		{
			// Setting huge day and night lengths keeps the clock from advancing noticeably.
			// TimeOfDay is scaled as a fraction of 86400 seconds, so 0.5 gives an initial offset
			// of 43200.
			Singleton<TimeManager>.Instance.DayLength = 9.999999E+06f;
			Singleton<TimeManager>.Instance.NightLength = 9.999999E+06f;
			int secondsPerDay = 86400;
			float timeOffset = this.TimeOfDay * secondsPerDay;
			Singleton<TimeManager>.Instance.InitialTimeOffset = timeOffset;
		}
	}

	private void OnGameStateChange(EGameState oldState, EGameState newState)
	{
		// The lookup result is cached. The search repeats on each state change until an AstarPath
		// is found.
		if (!this._navmesh)
		{
			this._navmesh = UnityEngine.Object.FindObjectOfType<AstarPath>();
		}
		if (newState == EGameState.Hosting && this._navmesh)
		{
			this._navmesh.gameObject.SetActive(true);
		}
	}

	private void Start()
	{
		if (!Singleton<GameManager>.HasInstance())
		{
			((GameObject)UnityEngine.Object.Instantiate(Resources.Load("DefaultCamera"))).AddComponent<FlyCamera>();
			return;
		}
		// Registration runs in Start rather than Awake, so it happens after every object in the
		// loaded scene has run Awake.
		RuntimeAssetManager instance = Singleton<RuntimeAssetManager>.Instance;
		if (instance.LevelRoot != null)
		{
			UnityEngine.Object.Destroy(instance.LevelRoot.gameObject);
			Debug.Log("Multiple level roots loaded");
		}
		instance.LevelRoot = this;
		this.DoLevelIntegrityCheck();
	}

	private void DoLevelIntegrityCheck()
	{
	}

	private void OnDestroy()
	{
		if (Singleton<RuntimeAssetManager>.HasInstance() && Singleton<RuntimeAssetManager>.Instance.LevelRoot == this)
		{
			Singleton<RuntimeAssetManager>.Instance.LevelRoot = null;
		}
	}

	private void OnDrawGizmosSelected()
	{
		Gizmos.DrawWireCube(this.CenterOfMap, this.Size);
	}

	public TextAsset NavmeshCache;

	public Vector3 CenterOfMap;

	public Vector3 Size;

	public bool FreezeTime;

	public float TimeOfDay;

	private AstarPath _navmesh;
}
