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

    public float LagValuePerSecond = 20f;

    private float _velocityOffset;

    public RectTransform SliderPanel;

    private float _lagValue;

    private bool _lastIsOpen;

    private LocalizedTerm _currentAlertString;

    public void Start()
    {
        var image = GoodSlider.fillRect.GetChild(0).GetComponent<Image>();
        _velocityMaterial = Instantiate(image.material);
        image.material = _velocityMaterial;
        _velocityPropertyId = Shader.PropertyToID("_Direction");
        _currentAlertString = new LocalizedTerm();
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
        var num = _fluidEffect.GetRealVelocity();
        float deltaTime = Time.deltaTime;
        SetMaterialVelocity(num);
        float num2 = value / _maxValue;
        if (num2 > _lagValue)
        {
            _lagValue = num2;
        }
        else
        {
            if (_lagValue - num2 < LagValuePerSecond * deltaTime)
            {
                _lagValue = num2;
            }
            else
            {
                _lagValue -= LagValuePerSecond * deltaTime;
            }
        }
        GoodSlider.value = num2;
        LaggedSlider.value = _lagValue;
        if (num > 0f)
        {
            float num7 = _fluidEffect.GetTimeToRange(110f, 100f);
            if (num7 < 300f)
            {
                ArrowDownSliderGO.SetActive(false);
                ArrowUpSliderGO.SetActive(true);
                ArrowUpSlider.value = 1f - Mathf.Clamp(num2 - UpArrowOffset, 0.05f, 0.91f);
                SetTimeString(num7);
            }
            else
            {
                ArrowDownSliderGO.SetActive(false);
                ArrowUpSliderGO.SetActive(false);
            }
        }
        else if (num <= 0f)
        {
            float num8 = _fluidEffect.GetTimeToRange(0f, -10f);
            if (num8 < 120f)
            {
                ArrowUpSliderGO.SetActive(false);
                ArrowDownSliderGO.SetActive(true);
                ArrowDownSlider.value = Mathf.Clamp(num2 + DownArrowOffset, 0.05f, 0.85f);
                SetTimeString(num8);
            }
            else
            {
                ArrowDownSliderGO.SetActive(false);
                ArrowUpSliderGO.SetActive(false);
            }
        }
        if (FlashingIcon != null && _nextFade <= Time.time)
        {
            _flashOn = !_flashOn;
            FlashingIcon.CrossFadeAlpha(_flashOn ? 1 : 0, _flashOn ? FlashRate / 2f : FlashRate, true);
            _nextFade = Time.time + FlashRate;
        }
    }

    private void SetMaterialVelocity(float velocity)
    {
        _velocityOffset += velocity * Time.deltaTime * 4f;
        _velocityMaterial.SetVector(_velocityPropertyId, new Vector4(Mathf.Repeat(-_velocityOffset * 2f, 1f), 0f, 0f, 0f));
    }

    private void SetTimeString(float timeToRange)
    {
        if (((int)timeToRange != _currentTimeValue) && timeToRange < 100f || (timeToRange >= 100f && (_currentTimeValue < 100 || (int)(timeToRange / 60f) != (int)(_currentTimeValue / 60f))))
        {
            string text;
            if (timeToRange > 9998f)
            {
                text = System.Globalization.NumberFormatInfo.CurrentInfo.PositiveInfinitySymbol;
            }
            else
            {
                text = (timeToRange < 100f) ? timeToRange.ToString("####") + "s" : (timeToRange / 60f).ToString("####") + "m";
            }
            if (ArrowDownSliderGO != null)
            {
                ArrowDownText.text = text;
            }
            if (ArrowUpSliderGO != null)
            {
                ArrowUpText.text = text;
            }
        }
        _currentTimeValue = (int)timeToRange;
    }

    public void ChangeAlertLevel(int newLevel, string alertString = "")
    {
        _currentAlertLevel = newLevel;
        _currentAlertString = new LocalizedTerm(alertString);
        gameObject.SetActive(true);
        FlashingIcon = newLevel > 2 ? IconImage : null;
        IconImage.CrossFadeAlpha(1f, 0.1f, true);
        _currentTimeValue = 0;
        Priority = _currentAlertLevel;
        DisplayText.text = _currentAlertString.String;
        SetIsOpen();
    }

    public void SetIsOpen()
    {
        bool flag = _currentAlertLevel > 1;
        if (flag != _lastIsOpen)
        {
            _lastIsOpen = flag;
            RectTransform rectTransform = IconImage.rectTransform;
            rectTransform.anchoredPosition = new Vector2((!flag) ? 15 : 30, rectTransform.anchoredPosition.y);
            SliderPanel.anchoredPosition = new Vector2((!flag) ? 15 : 30, SliderPanel.anchoredPosition.y);
            rectTransform.sizeDelta = new Vector2((!flag) ? 30 : 60, rectTransform.sizeDelta.y);
            SliderPanel.sizeDelta = new Vector2((!flag) ? -30 : -60, SliderPanel.sizeDelta.y);
            DisplayText.gameObject.SetActive(flag);
            LayoutElement.minHeight = (flag ? 60 : 30);
        }
    }

    public void OnDestroy()
    {
    }

    public override void StatsOnEventPublished(EntityEventData eventData, EntityEffectSourceData sourceData)
    {
        if (eventData.EventType == EEntityEventType.SetAlertLevel)
        {
            KeyValuePair<int, string> keyValuePair = (KeyValuePair<int, string>)eventData.Data;
            ChangeAlertLevel(keyValuePair.Key, keyValuePair.Value);
            return;
        }
        if (eventData.EventType == EEntityEventType.AttentionRequired)
        {
            return;
        }
    }

}
