/*
 * Keeps a torch light in the world while this item is enabled, moving it each frame to
 * FollowTransform. The light is a separate object made from TorchLightPrefab and reused across
 * enable/disable cycles. In first-person mode the follow target becomes the focused player once
 * the game reaches ClientReady.
 */
using UnityEngine;

public class TorchItem : MonoBehaviour {

	public GameObject TorchLightPrefab;

	private TorchItemLight _light;

	public Transform FollowTransform;

	public bool IsFPS = false;

	void Awake()
	{
		// Only first-person torches subscribe, so only they retarget to the focused player.
		if (IsFPS)
		{
			Singleton<GameManager>.Instance.OnGameStateChange += OnGameStateChange;
		}
	}

	private void OnGameStateChange(EGameState oldState, EGameState newState)
	{
		if (newState == EGameState.ClientReady)
		{
			FollowTransform = Singleton<GameManager>.Instance.FocusedPlayer.transform;
		}
	}


	/// <summary>
	/// The light is created on the first enable and only re-enabled after that, which cancels any
	/// pending self-destruct in TorchItemLight.
	/// </summary>
	void OnEnable()
	{
		if (_light != null)
		{
			_light.Enable();
			return;
		}

		var obj = Instantiate(TorchLightPrefab);
		_light = obj.GetComponent<TorchItemLight>();
		obj.transform.position = transform.position;


		_light.Enable();
	}

	void OnDisable()
	{
		// Starts the light's timeout rather than destroying it, so a quick re-enable can reuse the
		// same light.
		_light.Disable();
	}

	void LateUpdate()
	{
		// With no target the light stays where it was last placed.
		if (!FollowTransform)
			return;

		var targetPosition = FollowTransform.position;

		if (IsFPS)
		{
			// hand height
			targetPosition += new Vector3(0f, 1f, 0f);
		}

		_light.transform.position = targetPosition;
	}
}
