/*
 * Heat effect that adds a Colorful VintageFast filter with the Toaster preset to the weapon
 * camera. The filter is enabled only while the fade runs, and its Amount is 75% of the level: a
 * level of 0.8 gives 0.6.
 */
using Colorful;
using UnityEngine;

public class HeatAmbientEffect : SmoothFadeAmbientEffect<HeatAmbientEffect>
{
    private VintageFast _vintageFast;
    private Camera _camera;

    public void Start()
    {
        Singleton<AmbientEffectManager>.Instance.RegisterEffectHandler(EAmbientEffect.Heat, this);
        _camera = Singleton<CameraManager>.Instance.WeaponCamera;
        _vintageFast = _camera.gameObject.AddComponent<VintageFast>();
        _vintageFast.Filter = Vintage.InstragramFilter.Toaster;
        _vintageFast.Amount = 0;
    }

    protected override void OnLevelDisable()
    {
        _vintageFast.enabled = false;
    }

    protected override void OnLevelEnable()
    {
        _vintageFast.enabled = true;
    }

    protected override void OnUpdateLevelFade(float level)
    {
        _vintageFast.Amount = level * 0.75f;
    }
}
