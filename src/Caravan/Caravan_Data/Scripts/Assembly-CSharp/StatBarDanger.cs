/*
 * Drives one alert bar for a fluid effect whose range has a safe span (minimum to danger-min) and
 * a danger span (danger-min to danger-max). SetBar caches the effect's bounds and colour. Update
 * then polls the effect every frame to fill the good or bad slider, place an up or down arrow with
 * a time label, scroll the fill material by velocity and blink the icon. Alert levels arrive
 * through StatsOnEventPublished, and ChangeAlertLevel picks which sliders show, whether the icon
 * flashes and, after a short delay, the open or compact layout.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class StatBarDanger : StatBar
{
    protected bool _flashOn;

    public IFluidEffectStatBar FluidEffect;

    public Slider GoodSlider;

    public Slider BadSlider;

    public Image IconImage;

    public Slider ArrowDownSlider;

    public GameObject ArrowDownSliderGO;

    public Slider ArrowUpSlider;

    public GameObject ArrowUpSliderGO;

    public Text ArrowDownText;

    public Text ArrowUpText;

    public Text DisplayText;

    public Image FlashingIcon;

    public float FlashRate = 1f;

    protected float _nextFade;

    protected int _currentAlertLevel;

    protected float _dangerMax;

    protected float _dangerMin;

    protected float _maxValue;

    protected float _minValue;

    protected int _currentTimeValue;

    /// <summary>
    /// Per-bar copy made in Start and shared by the good and bad fill images, so both scroll
    /// together without affecting other bars.
    /// </summary>
    private Material _velocityMaterial;

    private int _velocityPropertyId;

    public float DownArrowOffset;

    public float UpArrowOffset;

    /// <summary>
    /// Running scroll offset integrated from velocity each frame; only its wrapped fractional part
    /// reaches the shader.
    /// </summary>
    private float _velocityOffset;

    /// <summary>
    /// Velocity threshold used in the danger span, one hundred-thousandth of the effect's maximum
    /// (a maximum of 100 gives 0.001).
    /// </summary>
    private float _slowestVelocity;

    public RectTransform SliderPanel;

    private bool _lastIsOpen;

    private LocalizedTerm _currentAlertString;

    private Transform _transform;

    public override void Awake()
    {
        _transform = transform;
        base.Awake();
    }

    public void Start()
    {
        _lastIsOpen = false;
        var image = GoodSlider.fillRect.GetChild(0).GetComponent<Image>();
        // Instancing before assigning keeps the _Direction writes local to this bar.
        _velocityMaterial = Instantiate(image.material);
        image.material = _velocityMaterial;
        BadSlider.fillRect.GetChild(0).GetComponent<Image>().material = _velocityMaterial;
        _velocityPropertyId = Shader.PropertyToID("_Direction");

        // Re-applies the level and term already stored, so layout and flashing match any level set
        // before Start.
        ChangeAlertLevel(_currentAlertLevel, _currentAlertString.Term);
    }

    public override void SetBar(IFluidEffectStatBar effect, EEntityFluidEffectType type, bool isAlertBox)
    {
        Type = type;
        FluidEffect = effect;
        if (IconImage != null)
        {
            IconImage.sprite = SpriteResourceLoader.GetSprite(effect.GetIcon());
        }
        _dangerMin = FluidEffect.GetMinDanger();
        _dangerMax = FluidEffect.GetMaxDanger();
        _maxValue = FluidEffect.GetMaxValue();
        _minValue = FluidEffect.GetMinValue();
        _slowestVelocity = _maxValue / 100000f;
        var color = effect.GetColor();
        GoodSlider.fillRect.GetChild(0).GetComponent<Image>().color = color;
        // The background fill is the effect colour blended 20% toward dark grey (51, 51, 51).
        GoodSlider.fillRect.GetComponent<Image>().color = Color.Lerp(color, new Color32(51, 51, 51, 255), 0.2f);
    }

    public virtual void Update()
    {
        float value = FluidEffect.GetValue();
        float velocity = FluidEffect.GetRealVelocity();
        SetMaterialVelocity(velocity);
        // The localized text is recomputed only when the term reports itself stale, not every
        // frame.
        if (!_currentAlertString.Valid)
        {
            _currentAlertString.Recalculate();
            DisplayText.text = _currentAlertString.String;
        }
        // In the safe span the good slider shows progress toward danger-min, e.g. minimum 0,
        // danger-min 80 and value 40 give 0.5.
        if (value < _dangerMin)
        {
            float safeFraction = (value - _minValue) / (_dangerMin - _minValue);
            GoodSlider.value = safeFraction;
            if (velocity > 0f)
            {
                // Bounds are passed upper first, as in every other GetTimeToRange call here; the
                // result is treated as seconds, and the up arrow appears only under 3600.
                var timeToRange = FluidEffect.GetTimeToRange(_dangerMax, _dangerMin);
                if (timeToRange < 3600)
                {
                    ArrowDownSliderGO.SetActive(false);
                    ArrowUpSliderGO.SetActive(true);
                    // The up-arrow value is mirrored and kept within 0.05–0.91: a fraction of 0.5
                    // with an offset of 0.1 gives 1 - 0.4 = 0.6.
                    ArrowUpSlider.value = 1f - Mathf.Clamp(safeFraction - UpArrowOffset, 0.05f, 0.91f);
                    SetTimeString(timeToRange);
                }
                else
                {
                    ArrowDownSliderGO.SetActive(false);
                    ArrowUpSliderGO.SetActive(false);


                }
            }
            else
            {
                if (velocity <= 0)
                {
                    // When falling, the target band is the ten units just under the minimum, again
                    // shown only for times under 3600.
                    var timeToRange = FluidEffect.GetTimeToRange(_minValue, _minValue - 10f);
                    if (timeToRange < 3600)
                    {
                        ArrowUpSliderGO.SetActive(false);
                        ArrowDownSliderGO.SetActive(true);
                        ArrowDownSlider.value = Mathf.Clamp(safeFraction + DownArrowOffset, 0.05f, 0.85f);
                        SetTimeString(timeToRange);
                    }
                    else
                    {
                        ArrowDownSliderGO.SetActive(false);
                        ArrowUpSliderGO.SetActive(false);
                    }
                }
            }
        }
        else
        {
            // In the danger span the good slider stays full and the bad slider shows progress,
            // e.g. danger-min 80, danger-max 100 and value 90 give 0.5.
            GoodSlider.value = 1f;
            float dangerFraction = (value - _dangerMin) / (_dangerMax - _dangerMin);
            BadSlider.value = dangerFraction;
            // Rising faster than the threshold shows the down arrow with 9999, which SetTimeString
            // renders as the infinity symbol.
            if (velocity > _slowestVelocity)
            {
                ArrowDownSliderGO.SetActive(true);
                ArrowUpSliderGO.SetActive(false);
                ArrowDownSlider.value = Mathf.Clamp(dangerFraction + DownArrowOffset, 0.05f, 0.85f);
                SetTimeString(9999f);
            }
            else
            {
                // Below the threshold the label gives the time to reach the safe span (minimum to
                // danger-min); a velocity exactly equal to the threshold hides both arrows.
                if (velocity < _slowestVelocity)
                {
                    var timeToRange = FluidEffect.GetTimeToRange(_dangerMin, _minValue);
                    ArrowUpSliderGO.SetActive(false);
                    ArrowDownSliderGO.SetActive(true);
                    ArrowDownSlider.value = Mathf.Clamp(dangerFraction + DownArrowOffset, 0.05f, 0.85f);
                    SetTimeString(timeToRange);
                }
                else
                {
                    ArrowDownSliderGO.SetActive(false);
                    ArrowUpSliderGO.SetActive(false);
                }
            }
        }
        // Blink cycle: the icon toggles every FlashRate seconds, fading in over half of FlashRate
        // and out over all of it, ignoring time scale.
        if (FlashingIcon != null && _nextFade <= Time.time)
        {
            _flashOn = !_flashOn;
            FlashingIcon.CrossFadeAlpha(_flashOn ? 1 : 0, _flashOn ? FlashRate / 2f : FlashRate, true);
            _nextFade = Time.time + FlashRate;
        }
    }

    private void SetMaterialVelocity(float velocity)
    {
        // The offset grows by four times velocity per second; doubled, negated and wrapped into
        // [0,1), it becomes the x of the _Direction vector.
        _velocityOffset += velocity * Time.deltaTime * 4f;
        _velocityMaterial.SetVector(_velocityPropertyId, new Vector4(Mathf.Repeat(-_velocityOffset * 2f, 1f), 0f, 0f, 0f));
    }

    private void SetTimeString(float timeToRange)
    {
        // Labels are rewritten only when the shown text could change: under 100 when the whole
        // second differs from the cached value, at 100 or more when coming from below 100 or when
        // the whole minute differs. The cache is updated on every call.
        if (((int)timeToRange != _currentTimeValue) && timeToRange < 100f || (timeToRange >= 100f && (_currentTimeValue < 100 || (int)(timeToRange / 60f) != (int)(_currentTimeValue / 60f))))
        {
            string timeString;
            // Values above 9998, such as the 9999 passed from Update, show the culture's infinity
            // symbol.
            if (timeToRange > 9998f)
            {
                timeString = System.Globalization.NumberFormatInfo.CurrentInfo.PositiveInfinitySymbol;
            }
            else
            {
                // Under 100 the label is seconds, otherwise minutes rounded by the format, e.g.
                // 42.3 gives 42s and 250 gives 4m.
                timeString = (timeToRange < 100f) ? timeToRange.ToString("####") + "s" : (timeToRange / 60f).ToString("####") + "m";
            }
            if (ArrowDownSliderGO != null)
            {
                ArrowDownText.text = timeString;
            }
            if (ArrowUpSliderGO != null)
            {
                ArrowUpText.text = timeString;
            }
        }
        _currentTimeValue = (int)timeToRange;
    }

    public void ChangeAlertLevel(int newLevel, string alertString = "")
    {
        _currentAlertLevel = newLevel;
        _currentAlertString = new LocalizedTerm(alertString);

        // Levels below 1 only mark the transform as stored in DisabledTransformStore, the same
        // call the manager makes for hidden bars, and leave the visuals as they are.
        if (newLevel < 1)
        {
            Singleton<DisabledTransformStore>.Instance.SetStored(_transform, true);
        }
        else
        {
            Singleton<DisabledTransformStore>.Instance.SetStored(_transform, false);
            FlashingIcon = null;
            IconImage.CrossFadeAlpha(1f, 0.1f, true);
            // Resets the cached time that SetTimeString compares against.
            _currentTimeValue = 0;
            // Priority mirrors the level; the manager sorts bars with its comparer every frame.
            Priority = _currentAlertLevel;
            DisplayText.text = _currentAlertString.String;
            // The open or compact layout is applied a tenth of a second later rather than at once.
            Invoke("SetIsOpen", 0.1f);
            // Levels 1 and 2 show only the good slider without flashing, level 3 adds a flashing
            // icon, and level 4 or above also shows the bad slider with the good one full.
            if (newLevel == 1 || newLevel == 2)
            {
                BadSlider.gameObject.SetActive(false);
            }
            else if (newLevel == 3)
            {
                BadSlider.gameObject.SetActive(false);
                FlashingIcon = IconImage;
            }
            else
            {
                BadSlider.gameObject.SetActive(true);
                GoodSlider.value = 1f;
                FlashingIcon = IconImage;
            }
        }
    }

    public void SetIsOpen()
    {
        // The bar is open above level 1. The icon and slider panel shift to 30, the icon widens to
        // 60, the label shows, and the row's minimum height goes from 30 to 60, which the manager
        // uses for stacking. Nothing changes unless the state differs from the last one applied.
        bool isOpen = _currentAlertLevel > 1;
        if (isOpen != _lastIsOpen)
        {
            _lastIsOpen = isOpen;
            RectTransform iconRect = IconImage.rectTransform;
            iconRect.anchoredPosition = new Vector2(isOpen ? 30 : 15, iconRect.anchoredPosition.y);
            SliderPanel.anchoredPosition = new Vector2(isOpen ? 30 : 15, SliderPanel.anchoredPosition.y);
            iconRect.sizeDelta = new Vector2(isOpen ? 60 : 30, iconRect.sizeDelta.y);
            SliderPanel.sizeDelta = new Vector2(isOpen ? -60 : -30, SliderPanel.sizeDelta.y);
            DisplayText.gameObject.SetActive(isOpen);
            LayoutElement.minHeight = (isOpen ? 60 : 30);
        }
    }

    public void OnDestroy()
    {
    }

    public virtual bool IsVisible()
    {
        return _currentAlertLevel > 0;
    }

    public override void StatsOnEventPublished(EntityEventData eventData, EntityEffectSourceData sourceData)
    {
        if (eventData.EventType == EEntityEventType.SetAlertLevel)
        {
            // Data must be a boxed KeyValuePair<int, string> of level and term, or this cast
            // throws InvalidCastException.
            KeyValuePair<int, string> alert = (KeyValuePair<int, string>)eventData.Data;
            ChangeAlertLevel(alert.Key, alert.Value);
            return;
        }
        // AttentionRequired is accepted but causes no change here.
        if (eventData.EventType == EEntityEventType.AttentionRequired)
        {
            return;
        }
    }

}
