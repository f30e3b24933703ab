/*
 * Radiation effect that maps its level to two Geiger overlay sources and to AnalogTV noise on the
 * weight camera. Above 0.5 only the full source plays, from above 0.1 up to 0.5 only the half
 * source plays, and at 0.1 or below neither plays. Noise intensity is level times Strength.
 * Example: a level of 0.3 plays the half source with noise 0.12.
 */
using Colorful;
using UnityEngine;

public class RadiationAmbientEffect : Singleton<RadiationAmbientEffect>, IAmbientEffect
{
    public float Strength = 0.4f;
    private AnalogTV _analogTv;
    private float _level;

    private IAmbientSource _ambientConfig;
    private IAmbientSource _ambientConfigFull;
    private Camera _camera;

    public override void Awake()
    {
        base.Awake();
        _camera = Singleton<CameraManager>.Instance.WeaponCamera;

        Singleton<AmbientEffectManager>.Instance.RegisterEffectHandler(EAmbientEffect.Radiation, this);

        _ambientConfig = new SimpleAmbientSource(EAmbientBlendType.Overlay, 0f)
            .AddClips(Singleton<AudioClipManager>.Instance.SoundGroupMap[ESoundGroupType.GeigerLoopHalf].Sounds);
        Singleton<Non3DSoundManager>.Instance.AddAmbientSource(_ambientConfig);

        _ambientConfigFull = new SimpleAmbientSource(EAmbientBlendType.Overlay, 0f)
            .AddClips(Singleton<AudioClipManager>.Instance.SoundGroupMap[ESoundGroupType.GeigerLoopHalf].Sounds);
        Singleton<Non3DSoundManager>.Instance.AddAmbientSource(_ambientConfigFull);

        _analogTv = _camera.gameObject.AddComponent<AnalogTV>();
        _analogTv.NoiseIntensity = 0;
        _analogTv.enabled = false;
        _analogTv.ScanlinesIntensity = 4f;
        _analogTv.Distortion = 0;
        _analogTv.CubicDistortion = 0;
        _analogTv.Scale = 1;
        _analogTv.ScanlinesCount = 350;
        // This overrides the value of 4 set above, so scanlines end at 10.
        _analogTv.ScanlinesIntensity = 10;
    }

    public void SetLevel(float level)
    {
        // _level starts at 0, so a first SetLevel(0) returns early, while the filter is still
        // disabled from Awake.
        if (Mathf.Approximately(level, _level))
        {
            return;
        }

        if (level > 0.5f)
        {
            _ambientConfigFull.SetWeight(1f);
            _ambientConfig.SetWeight(0f);
        }
        else if (level > 0.1f)
        {
            _ambientConfigFull.SetWeight(0f);
            _ambientConfig.SetWeight(1f);
        }
        else
        {
            _ambientConfig.SetWeight(0f);
            _ambientConfigFull.SetWeight(0f);
        }

        _level = level;
        _analogTv.enabled = !Mathf.Approximately(level, 0);
        _analogTv.NoiseIntensity = level * Strength;
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        // Removes the AnalogTV component added to the camera in Awake.
        Destroy(_analogTv);

        if (Singleton<Non3DSoundManager>.HasInstance())
        {
            Singleton<Non3DSoundManager>.Instance.RemoveAmbientSource(_ambientConfig);
            Singleton<Non3DSoundManager>.Instance.RemoveAmbientSource(_ambientConfigFull);
        }
    }
}
