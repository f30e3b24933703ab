/*
 * Adds a ScreenOverlay texture to the main camera and pulses its intensity over time, scaled by
 * the player's eased weight and Power. Both Teardown and OnDestroy remove the component.
 */
using UnityEngine;

public class SkyboxClientEffectCameraOverlay : SkyboxClientEffectSimple
{
    public UnityStandardAssets.ImageEffects.ScreenOverlay.OverlayBlendMode BlendMode;
    public float Power = 0.3f;

    public Texture OverlayTexture;

    private Camera _cam;
    private UnityStandardAssets.ImageEffects.ScreenOverlay _overlay;
    private float _currentIntensity;

    protected override void Initialise()
    {
        _cam = Camera.main;

        _overlay = _cam.gameObject.AddComponent<UnityStandardAssets.ImageEffects.ScreenOverlay>();
        _overlay.texture = OverlayTexture;
        _overlay.blendMode = BlendMode;
        _overlay.intensity = 0;
    }

    public override void Teardown()
    {
        Destroy(_overlay);
    }

    public override void Tick(float deltaTime)
    {
        if(_overlay==null)
            return;

        _currentIntensity = Mathf.Lerp(_currentIntensity, GetPlayerWeight(), 0.5f);
        // The product of three waves divided by 3 stays within ±1/3 and is negative about half the
        // time, which switches the overlay off. With weight 1 and Power 0.3, the peak intensity is
        // 0.1.
        var sin = Mathf.Sin(Time.time) * Mathf.Cos(Time.time/10) * Mathf.Sin(Time.time/5) / 3f;
        var targetIntensity = _currentIntensity * sin * Power;
    
        _overlay.enabled = targetIntensity > 0;
        _overlay.intensity = Mathf.Clamp(targetIntensity, 0, 1);
    }

    private void OnDestroy()
    {
        Destroy(_overlay);
    }
}
