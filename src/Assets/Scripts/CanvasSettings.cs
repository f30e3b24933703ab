/*
 * Applies graphics options to every Canvas and CanvasScaler under this object, which are found
 * once in Awake, and hides a CanvasGroup while a static flag asks for it. Options arrive through
 * an OptionsManager listener that is removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasSettings : MonoBehaviour
{
    private Canvas[] _canvases;
    private CanvasScaler[] _canvasScalers;
    public static bool DisableUI;
    public bool IgnoreDisable;
	private CanvasGroup _canvasGroup;

    public void Awake()
    {
        _canvases = GetComponentsInChildren<Canvas>();
        _canvasScalers = GetComponentsInChildren<CanvasScaler>();
        _canvasGroup = GetComponent<CanvasGroup>();
        Singleton<OptionsManager>.Instance.OnInvalidated.AddListener(OnOptionsInvalidated);
    }

    private void OnOptionsInvalidated(OptionsConfiguration config)
    {
        for (int i = 0; i < _canvases.Length;i++)
        {
            _canvases[i].pixelPerfect = config.Graphics.PixelPerfectCanvas;
        }

        for (int i = 0; i < _canvasScalers.Length; i++)
        {
            CanvasScaler scaler = _canvasScalers[i];
            // Normal, Enlarged and Big map to 1, 1.5 and 2; any other value leaves the scale
            // unchanged.
            switch (config.Graphics.UISize)
            {
                case EUISize.Normal:
                    scaler.scaleFactor = 1.0f;
                    break;
                case EUISize.Enlarged:
                    scaler.scaleFactor = 1.5f;
                    break;
                case EUISize.Big:
                    scaler.scaleFactor = 2.0f;
                    break;
            }
        }
    }

    public void Update()
    {
        // Without a CanvasGroup nothing changes; IgnoreDisable keeps this canvas visible even when
        // DisableUI is set.
        if (DisableUI == true && IgnoreDisable == false && _canvasGroup)
        {
            _canvasGroup.alpha = 0;
        }
        else if (_canvasGroup)
        {
            _canvasGroup.alpha = 1;
        }
    }
    

    private void OnDestroy()
    {
        // The listener is only removed when an OptionsManager instance still exists.
        if (Singleton<OptionsManager>.HasInstance())
        {
            Singleton<OptionsManager>.Instance.OnInvalidated.RemoveListener(OnOptionsInvalidated);
        }
    }
}
