/*
 * Health effect that turns the AmplifyColorEffect on the weapon camera on and off with the fade.
 * BlendAmount is set to 1 − level: level 0.25 gives 0.75. The component is fetched in Awake, and
 * the effect registers in Start.
 */
using UnityEngine;

public class HealthAmbientEffect : SmoothFadeAmbientEffect<HealthAmbientEffect>, IAmbientEffect
{
    private AmplifyColorEffect _lutEffect;

    public override void Awake()
    {
        base.Awake();
        _lutEffect = Singleton<CameraManager>.Instance.WeaponCamera.GetComponent<AmplifyColorEffect>();
    }

    public void Start()
    {
        Singleton<AmbientEffectManager>.Instance.RegisterEffectHandler(EAmbientEffect.Health, this);
    }

    protected override void OnUpdateLevelFade(float level)
    {
        _lutEffect.BlendAmount = 1 - level;
    }

    protected override void OnLevelDisable()
    {
        _lutEffect.enabled = false;
    }

    protected override void OnLevelEnable()
    {
        _lutEffect.enabled = true;
    }
}
