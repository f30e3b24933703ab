/*
 * Adds a LegacyGlobalFog to the main camera for this effect's lifetime and sets its height density
 * from the player's eased weight times TargetDensity. Teardown removes it again.
 */
using UnityEngine;

public class SkyboxClientEffectCameraFog : SkyboxClientEffectSimple
{
    [Range(0, 10)]
    public float TargetDensity = 5f;
    public Color FogColor;

    private Camera _cam;
    private LegacyGlobalFog _fog;
    private float _currentIntensity;

    protected override void Initialise()
    {
        _cam = Camera.main;
        _fog = _cam.gameObject.AddComponent<LegacyGlobalFog>();
        _fog.FogColor = FogColor;
        _fog.UseRadialDistance = true;
    }

    public override void Teardown()
    {
        Destroy(_fog);
    }

    public override void Tick(float deltaTime)
    {
        // Halves the gap each tick: moving from 0 toward a weight of 1, the intensity runs 0.5,
        // 0.75, 0.875.
        _currentIntensity = Mathf.Lerp(_currentIntensity, GetPlayerWeight(), 0.5f);
        var targetDensity = _currentIntensity * TargetDensity;

        _fog.enabled = targetDensity > 0;
        _fog.heightDensity = Mathf.Clamp(targetDensity, 0, 10);
    }
}
