/*
 * Poison effect that applies its level at once, without fading. The level drives a Technicolor
 * filter on the weapon camera and the weight of an overlay hiss source. The filter is enabled only
 * for nonzero levels. Amount is level times Strength.
 */
using Colorful;
using UnityEngine;

public class PoisonAmbientEffect : Singleton<PoisonAmbientEffect>, IAmbientEffect
{
    private Technicolor _technicolor;
    public float Strength = 1f;
    private IAmbientSource _ambientConfig;

    public override void Awake()
    {
        base.Awake();
        Singleton<AmbientEffectManager>.Instance.RegisterEffectHandler(EAmbientEffect.Poison, this);

        _technicolor = Singleton<CameraManager>.Instance.WeaponCamera.gameObject.AddComponent<Technicolor>();
        _technicolor.enabled = false;
        _technicolor.Exposure = 1f;
        // A per-channel balance that tints the image green.
        _technicolor.Balance = new Vector3(0.35f, 0.62f, 0.35f);

        SoundGroupConfig poisonHiss = Singleton<AudioClipManager>.Instance.SoundGroupMap[ESoundGroupType.PoisonHiss];

        if (poisonHiss == null)
        {
            Debug.LogError("PoisonHiss not defined!");
            return;
        }

        _ambientConfig = new SimpleAmbientSource(EAmbientBlendType.Overlay, 0f)
            .AddClips(poisonHiss.Sounds);
        Singleton<Non3DSoundManager>.Instance.AddAmbientSource(_ambientConfig);
    }

    public void SetLevel(float level)
    {
        _technicolor.Amount = level * Strength;
        _ambientConfig.SetWeight(level);
        _technicolor.enabled = !Mathf.Approximately(level, 0);
    }

    public override void OnDestroy()
    {
        base.OnDestroy();

        // The sound manager can be gone by the time this is destroyed, so the source is removed
        // only if it still exists.
        if (Singleton<Non3DSoundManager>.HasInstance())
        {
            Singleton<Non3DSoundManager>.Instance.RemoveAmbientSource(_ambientConfig);
        }
    }
}
