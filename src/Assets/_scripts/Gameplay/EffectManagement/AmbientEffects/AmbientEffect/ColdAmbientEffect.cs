/*
 * Cold effect whose fade level drives the alpha of a UI overlay, which is shown while the effect
 * is enabled. Start registers the effect for EAmbientEffect.Cold, hides the overlay at alpha 0 and
 * deactivates the object.
 */
using UnityEngine;

public class ColdAmbientEffect : SmoothFadeAmbientEffect<ColdAmbientEffect>
{
    private CCLevelsConfig _levelsConfig;
    public CanvasRenderer OverlayImage;

    public void Start()
    {
        _levelsConfig = new CCLevelsConfig();
        _levelsConfig.SetDefault();
        _levelsConfig.outputMaxG = 200;
        _levelsConfig.inputMinR = 30;
        OverlayImage.SetAlpha(0);

        Singleton<AmbientEffectManager>.Instance.RegisterEffectHandler(EAmbientEffect.Cold, this);
        gameObject.SetActive(false);
    }

    protected override void OnLevelEnable()
    {
        OverlayImage.gameObject.SetActive(true);
    }

    protected override void OnLevelDisable()
    {
        OverlayImage.gameObject.SetActive(false);
    }

    protected override void OnUpdateLevelFade(float level)
    {
        OverlayImage.SetAlpha(level);
    }
}
