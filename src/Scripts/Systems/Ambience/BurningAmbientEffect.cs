/*
 * Burning screen effect that registers itself as the Burning handler and adds a
 * brightness-contrast-gamma filter to the weapon camera. SetLevel picks a contrast floor, and
 * Update steps the contrast toward it. Level 1 flashes to 100 once and then holds 15. Level 0.25
 * or below drops to 0. The filter turns off below contrast 1.
 */
using ColorfulCommon;
using UnityEngine;

public class BurningAmbientEffect : HurtMonoBehavior, IAmbientEffect
{
	private Colorful.BrightnessContrastGamma _bcgEffect;

	private Camera _camera;

	private bool _hasFlashedHeat;

	private float _floor;

	public float FadeSpeed = 1f;

	public void Start()
	{
		Singleton<AmbientEffectManager>.Instance.RegisterEffectHandler(EAmbientEffect.Burning, this);
		_camera = Singleton<CameraManager>.Instance.WeaponCamera;
		_bcgEffect = _camera.gameObject.AddComponent<Colorful.BrightnessContrastGamma>();
		_bcgEffect.ContrastCoeff = new Vector3(0f, 0.5f, 0.5f);
	}

	public void SetLevel(float level)
	{
		if (Mathf.Approximately(level, 1f))
		{
			if (!_hasFlashedHeat)
			{
				_floor = 100f;
				_hasFlashedHeat = true;
			}
			else
			{
				_floor = 15f;
			}
		}
		else
		{
			// Any level other than 1 re-arms the flash. Levels between 0.25 and 1 keep the current
			// floor.
			_hasFlashedHeat = false;
		}
		if (level <= 0.25f)
		{
			_floor = 0f;
		}
	}

	private void Update()
	{
		// FadeSpeed is a step per frame, not scaled by deltaTime.
		_bcgEffect.Contrast = Mathf.MoveTowards(_bcgEffect.Contrast, _floor, FadeSpeed);
		_bcgEffect.enabled = !(_bcgEffect.Contrast < 1f);
	}
}
