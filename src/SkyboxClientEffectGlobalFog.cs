/*
 * Turns on distance and height fog on the main camera when the player's weather weight, shaped by
 * Power and the Bias curve, is above 0.01.
 */
using UnityEngine;

public class SkyboxClientEffectGlobalFog : SkyboxClientEffectSimple
{
    public float Power = 0.3f;
    public Color FogColor;

    private Camera _cam;
    private float _currentIntensity;

    private LegacyGlobalFog _fog;

    protected override void Initialise()
    {
        _cam = Camera.main;
    }

    public override void Teardown()
    {
        Destroy(_fog);
    }

    public override void Tick(float deltaTime)
    {
        _currentIntensity = GetPlayerWeight();
        // For example, weight 0.5, Power 0.3 and a Bias value of 1 at 0.5 give a height density of
        // 0.15.
        var weight = _currentIntensity * Power * Bias.Evaluate(_currentIntensity);

        if (weight <= 0.01f)
        {
            if (_fog)
                _fog.enabled = false;
            return;
        }

        if (_fog == null)
        {
            // An existing fog component on the camera is reused rather than adding a second one;
            // Teardown destroys it in either case.
            _fog = _cam.gameObject.GetComponent<LegacyGlobalFog>();
            if (!_fog)
                _fog = _cam.gameObject.AddComponent<LegacyGlobalFog>();

            _fog.startDistance = 0;
            _fog.distanceFog = true;
            _fog.heightFog = true;
            _fog.height = 30;
        }

        _fog.enabled = true;
        _fog.FogColor = FogColor;
        _fog.heightDensity = weight;
    }
}
