/*
 * Keeps camera image effects in step with the graphics options. Start caches SSAO, motion blur,
 * bloom and god rays from this object and antialiasing from the weapon camera, then listens to
 * OptionsManager's invalidation event. Each invalidation copies every on/off flag onto its effect.
 * OnDestroy removes the listener only if OptionsManager still exists.
 */
using Pathfinding;
using UnityEngine;

public class PostEffectManager : HurtMonoBehavior
{
    private static bool _destroyFlag;
    private static PostEffectManager _instance = null;

    /// <summary>
    /// Finds the scene instance on first access and caches it. If there is none, it logs a warning,
    /// returns null, and searches again on the next access.
    /// </summary>
    public static PostEffectManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = (PostEffectManager)FindObjectOfType(typeof(PostEffectManager));
                if (_instance == null)
                    Debug.LogWarning("No PostEffectManager found in scene!");
            }
            return _instance;
        }
    }

    /// <summary>
    /// Unlike instance, this never searches. It is false until something has read instance, and
    /// false whenever _destroyFlag is set.
    /// </summary>
    public static bool HasInstance()
    {
        if (_destroyFlag)
        {
            return false;
        }
        return _instance != null;
    }

    public Camera WeaponCamera;
    public Camera WorldCamera;

    private UnityStandardAssets.ImageEffects.Antialiasing _antialiasingWeapon;
    private SENaturalBloomAndDirtyLens _bloom;
    private TOD_Rays _godRays;
    private AmplifyMotionEffect _motionBlur;
    private SSAOPro _ssao;

    public void Start()
    {
        _ssao = GetComponent<SSAOPro>();
        _motionBlur = GetComponent<AmplifyMotionEffect>();
        _bloom = GetComponent<SENaturalBloomAndDirtyLens>();
        _godRays = GetComponent<TOD_Rays>();

        // Motion blur starts on regardless of options; the first invalidation sets it from config.
        _motionBlur.enabled = true;

        _antialiasingWeapon = WeaponCamera.GetComponent<UnityStandardAssets.ImageEffects.Antialiasing>();
        Singleton<OptionsManager>.Instance.OnInvalidated.AddListener(OnOptionsInvalidated);
    }

    private void OnOptionsInvalidated(OptionsConfiguration config)
    {
        _ssao.enabled = config.Graphics.SSAOOn;
        _motionBlur.enabled = config.Graphics.MotionBlurOn;
        _bloom.enabled = config.Graphics.BloomOn;
        _godRays.enabled = config.Graphics.GodRaysOn;
        _antialiasingWeapon.enabled = config.Graphics.AntiAliasingOn;
    }

    /// <summary>
    /// The existence check avoids reaching for an OptionsManager that is already gone during
    /// teardown.
    /// </summary>
    void OnDestroy()
    {
        if (Singleton<OptionsManager>.HasInstance())
        {
            Singleton<OptionsManager>.Instance.OnInvalidated.RemoveListener(OnOptionsInvalidated);
        }
    }
}
