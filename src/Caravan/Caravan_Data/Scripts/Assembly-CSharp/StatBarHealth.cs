/*
 * Draws the health bar for a fluid effect. Each frame it fills a slider with value over maximum
 * and trails a second, lagged slider that falls at a fixed rate after drops. It also scrolls the
 * fill material by velocity and shows an up or down arrow with a time label when full or empty is
 * near. SetBar must run before Update, which reads the effect it stores. Alert levels arrive
 * through StatsOnEventPublished and change flashing, priority and the open or compact layout at
 * once.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class StatBarHealth : StatBar
{
    public Slider GoodSlider;

    public Slider LaggedSlider;

    public Image IconImage;

    public Slider ArrowDownSlider;

    public GameObject ArrowDownSliderGO;

    public Slider ArrowUpSlider;

    public GameObject ArrowUpSliderGO;

    public Text ArrowDownText;

    public Text ArrowUpText;

    protected IFluidEffectStatBar _fluidEffect;

    public Text DisplayText;

    public Image FlashingIcon;

    public float FlashRate = 1f;

    protected bool _flashOn;

    protected float _nextFade;


    protected int _currentAlertLevel;

    protected float _maxValue;

    protected float _minValue;

    protected int _currentTimeValue;

    private Material _velocityMaterial;

    private int _velocityPropertyId;

    public float DownArrowOffset;

    public float UpArrowOffset;

    /// <summary>
    /// Fill fraction per second by which the lagged slider falls toward the real fill.
    /// </summary>
    public float LagValuePerSecond = 20f;

    private float _velocityOffset;

    public RectTransform SliderPanel;

    /// <summary>
    /// Lagged fill fraction: it rises at once with the real fill but falls only at
    /// LagValuePerSecond.
    /// </summary>
    private float _lagValue;

    private bool _lastIsOpen;

    private LocalizedTerm _currentAlertString;

    public void Start()
    {
        var image = GoodSlider.fillRect.GetChild(0).GetComponent<Image>();
        // Instanced so the _Direction writes scroll only this bar's fill.
        _velocityMaterial = Instantiate(image.material);
        image.material = _velocityMaterial;
        _velocityPropertyId = Shader.PropertyToID("_Direction");
        _currentAlertString = new LocalizedTerm();
        // Applies the stored level with a fresh term, which activates the object and sets the
        // layout.
        ChangeAlertLevel(_currentAlertLevel, _currentAlertString.String);
        _lastIsOpen = false;
    }

    public override void SetBar(IFluidEffectStatBar effect, EEntityFluidEffectType type, bool isAlertBox)
    {
        _fluidEffect = effect;
        if (IconImage != null)
        {
            IconImage.sprite = SpriteResourceLoader.GetSprite(effect.GetIcon());
        }
        _maxValue = _fluidEffect.GetMaxValue();
        _minValue = _fluidEffect.GetMinValue();
    }

    public virtual void Update()
    {
        if (!_currentAlertString.Valid)
        {
            _currentAlertString.Recalculate();
            DisplayText.text = _currentAlertString.String;
        }
        var value = _fluidEffect.GetValue();
        var velocity = _fluidEffect.GetRealVelocity();
        float deltaTime = Time.deltaTime;
        SetMaterialVelocity(velocity);
        // The fill is value over maximum; the minimum is not subtracted.
        float fillFraction = value / _maxValue;
        // Example with a step of 0.1 per frame: after a drop from 0.9 to 0.5 the lag moves to 0.8,
        // 0.7, 0.6 and then 0.5, because a 0.1 gap is not below the step; any smaller gap snaps
        // straight to the fill.
        if (fillFraction > _lagValue)
        {
            _lagValue = fillFraction;
        }
        else
        {
            if (_lagValue - fillFraction < LagValuePerSecond * deltaTime)
            {
                _lagValue = fillFraction;
            }
            else
            {
                _lagValue -= LagValuePerSecond * deltaTime;
            }
        }
        GoodSlider.value = fillFraction;
        LaggedSlider.value = _lagValue;
        if (velocity > 0f)
        {
            // When rising, the up arrow shows only if the 100–110 band is under 300 seconds away.
            float timeToFull = _fluidEffect.GetTimeToRange(110f, 100f);
            if (timeToFull < 300f)
            {
                ArrowDownSliderGO.SetActive(false);
                ArrowUpSliderGO.SetActive(true);
                ArrowUpSlider.value = 1f - Mathf.Clamp(fillFraction - UpArrowOffset, 0.05f, 0.91f);
                SetTimeString(timeToFull);
            }
            else
            {
                ArrowDownSliderGO.SetActive(false);
                ArrowUpSliderGO.SetActive(false);
            }
        }
        else if (velocity <= 0f)
        {
            // When falling, the 0 to -10 band must be under 120 seconds away for the down arrow to
            // show.
            float timeToEmpty = _fluidEffect.GetTimeToRange(0f, -10f);
            if (timeToEmpty < 120f)
            {
                ArrowUpSliderGO.SetActive(false);
                ArrowDownSliderGO.SetActive(true);
                ArrowDownSlider.value = Mathf.Clamp(fillFraction + DownArrowOffset, 0.05f, 0.85f);
                SetTimeString(timeToEmpty);
            }
            else
            {
                ArrowDownSliderGO.SetActive(false);
                ArrowUpSliderGO.SetActive(false);
            }
        }
        // The icon toggles every FlashRate seconds, fading in over half of FlashRate and out over
        // all of it.
        if (FlashingIcon != null && _nextFade <= Time.time)
        {
            _flashOn = !_flashOn;
            FlashingIcon.CrossFadeAlpha(_flashOn ? 1 : 0, _flashOn ? FlashRate / 2f : FlashRate, true);
            _nextFade = Time.time + FlashRate;
        }
    }

    private void SetMaterialVelocity(float velocity)
    {
        // The offset integrates four times velocity per second; the wrapped fraction of twice its
        // negative feeds the shader.
        _velocityOffset += velocity * Time.deltaTime * 4f;
        _velocityMaterial.SetVector(_velocityPropertyId, new Vector4(Mathf.Repeat(-_velocityOffset * 2f, 1f), 0f, 0f, 0f));
    }

    private void SetTimeString(float timeToRange)
    {
        // Text is rewritten only when it could change: on each whole second under 100, and above
        // that when entering the minute range or when the whole minute changes.
        if (((int)timeToRange != _currentTimeValue) && timeToRange < 100f || (timeToRange >= 100f && (_currentTimeValue < 100 || (int)(timeToRange / 60f) != (int)(_currentTimeValue / 60f))))
        {
            string timeString;
            if (timeToRange > 9998f)
            {
                timeString = System.Globalization.NumberFormatInfo.CurrentInfo.PositiveInfinitySymbol;
            }
            else
            {
                // e.g. 42.3 shows 42s and 250 shows 4m; anything above 9998 shows the infinity
                // symbol.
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
        // Every level activates the object here, including levels below 1.
        gameObject.SetActive(true);
        // The icon flashes only at level 3 and above.
        FlashingIcon = newLevel > 2 ? IconImage : null;
        IconImage.CrossFadeAlpha(1f, 0.1f, true);
        _currentTimeValue = 0;
        Priority = _currentAlertLevel;
        DisplayText.text = _currentAlertString.String;
        // The layout is applied immediately, with no delay.
        SetIsOpen();
    }

    public void SetIsOpen()
    {
        // The bar is open above level 1; changes apply only when the state flips, and the 30 or 60
        // minimum height feeds the manager's stacking.
        bool isOpen = _currentAlertLevel > 1;
        if (isOpen != _lastIsOpen)
        {
            _lastIsOpen = isOpen;
            RectTransform iconRect = IconImage.rectTransform;
            iconRect.anchoredPosition = new Vector2((!isOpen) ? 15 : 30, iconRect.anchoredPosition.y);
            SliderPanel.anchoredPosition = new Vector2((!isOpen) ? 15 : 30, SliderPanel.anchoredPosition.y);
            iconRect.sizeDelta = new Vector2((!isOpen) ? 30 : 60, iconRect.sizeDelta.y);
            SliderPanel.sizeDelta = new Vector2((!isOpen) ? -30 : -60, SliderPanel.sizeDelta.y);
            DisplayText.gameObject.SetActive(isOpen);
            LayoutElement.minHeight = (isOpen ? 60 : 30);
        }
    }

    public void OnDestroy()
    {
    }

    public override void StatsOnEventPublished(EntityEventData eventData, EntityEffectSourceData sourceData)
    {
        if (eventData.EventType == EEntityEventType.SetAlertLevel)
        {
            // Data must be a boxed KeyValuePair<int, string> of level and term, or the cast
            // throws.
            KeyValuePair<int, string> alert = (KeyValuePair<int, string>)eventData.Data;
            ChangeAlertLevel(alert.Key, alert.Value);
            return;
        }
        if (eventData.EventType == EEntityEventType.AttentionRequired)
        {
            return;
        }
    }

}
